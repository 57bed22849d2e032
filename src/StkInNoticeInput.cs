/*
 * Carries the filters for paging inbound notices, all nullable so a caller sets only the ones it
 * needs. They cover the bill header, its parties, and entry-level fields such as material, batch
 * and warehouse area.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

public class StkInNoticeInput : BasePageInput
{
    public string? BillNo { get; set; }

    public DocumentStatus? DocumentStatus { get; set; }

    /// <summary>
    /// Status holds a notice-specific enum and is kept apart from the generic DocumentStatus, so
    /// both can be filtered at once.
    /// </summary>
    public StkInNoticeStatus? Status { get; set; }

    public DateTime? DateBegin { get; set; }

    public DateTime? DateEnd { get; set; }

    public string? BillType { get; set; }

    public string? WarehouseNumber { get; set; }

    public string? WarehouseName { get; set; }

    public string? DepartmentNumber { get; set; }

    public string? DepartmentName { get; set; }

    public string? SupplierNumber { get; set; }

    public string? SupplierName { get; set; }

    public string? CustomerNumber { get; set; }

    public string? CustomerName { get; set; }

    public string? EsBillNo { get; set; }

    public string? MaterialNumber { get; set; }

    public string? MaterialName { get; set; }

    public string? BatchNo { get; set; }

    public string? WhAreaNumber { get; set; }

    public string? WhAreaName { get; set; }

    public string? OwnerNumber { get; set; }

    public string? OwnerName { get; set; }

    public string? SrcBillNo { get; set; }

    public PushFlag? PushFlag { get; set; }
}
