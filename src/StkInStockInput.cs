/*
 * Carries the filters for paging inbound stock bills, all nullable so a caller sets only the ones
 * it needs.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

public class StkInStockInput : BasePageInput
{
    public string? BillNo { get; set; }

    public DocumentStatus? DocumentStatus { get; set; }

    public DateTime? DateBegin { get; set; }

    public DateTime? DateEnd { get; set; }

    /// <summary>
    /// A second date range, on the creation time, separate from the DateBegin/DateEnd pair.
    /// </summary>
    public DateTime? CreateDateBegin { get; set; }

    public DateTime? CreateDateEnd { get; set; }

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

    /// <summary>
    /// Source and destination warehouse areas each have their own number and name filters.
    /// </summary>
    public string? SrcWhAreaNumber { get; set; }

    public string? SrcWhAreaName { get; set; }

    public string? DestWhAreaNumber { get; set; }

    public string? DestWhAreaName { get; set; }

    public string? ContainerNumber { get; set; }

    public string? OwnerNumber { get; set; }

    public string? OwnerName { get; set; }

    public string? SrcBillNo { get; set; }

    /// <summary>
    /// Filters by the notice the bill came from, either by NoticeBillNo or by NoticeEsBillNo.
    /// </summary>
    public string? NoticeBillNo { get; set; }

    /// <summary>
    /// WorkGroup takes a list of values rather than a single string.
    /// </summary>
    public List<string>? WorkGroup { get; set; }

    public string? NoticeEsBillNo { get; set; }

    public PushFlag? PushFlag { get; set; }

    /// <summary>
    /// IsPrint holds a PrintStatus value rather than a bool.
    /// </summary>
    public PrintStatus? IsPrint { get; set; }
}
