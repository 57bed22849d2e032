/*
 * Carries the filters for paging inventory records, plus the input for a batch adjustment of
 * chosen records.
 */
using Admin.NET.Core;

namespace Lanvirex.Application;

public class StkInventoryInput : BasePageInput
{
    public string? MaterialNumber { get; set; }

    public string? MaterialName { get; set; }

    public string? BatchNo { get; set; }

    public string? OwnerNumber { get; set; }

    public string? OwnerName { get; set; }

    public string? WarehouseNumber { get; set; }

    public string? WarehouseName { get; set; }

    public string? WhAreaNumber { get; set; }

    public string? WhAreaName { get; set; }

    public string? WhLocNumber { get; set; }

    public string? WhLocName { get; set; }

    public string? ContainerNumber { get; set; }
}

/// <summary>
/// Extends IdsInput with the batch number to set; DestBatchNo is nullable, so the type itself does
/// not require it.
/// </summary>
public class InvBatchAdjust : IdsInput
{
    public string? DestBatchNo { get; set; }
}
