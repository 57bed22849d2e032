/*
 * Carries the filters for paging batch adjustment bills; every filter is nullable, so a caller
 * sets only the ones it needs.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

public class StkBatchAdjustInput : BasePageInput
{
    public string? BillNo { get; set; }

    public DocumentStatus? DocumentStatus { get; set; }

    /// <summary>
    /// Start and end of a date range; either bound may be given on its own.
    /// </summary>
    public DateTime? DateBegin { get; set; }

    public DateTime? DateEnd { get; set; }

    public string? BillType { get; set; }

    public string? WarehouseNumber { get; set; }

    public string? WarehouseName { get; set; }

    public string? EsBillNo { get; set; }

    public string? MaterialNumber { get; set; }

    public string? MaterialName { get; set; }

    /// <summary>
    /// The batch number before adjustment and the one after it are filtered separately.
    /// </summary>
    public string? SrcBatchNo { get; set; }

    public string? DestBatchNo { get; set; }

    public string? WhAreaNumber { get; set; }

    public string? WhAreaName { get; set; }

    public string? ContainerNumber { get; set; }

    public PushFlag? PushFlag { get; set; }
}
