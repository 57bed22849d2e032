/*
 * Carries the filters for paging outbound notices, nearly all nullable so a caller sets only the
 * ones it needs. Besides header, party and entry fields, they cover several separate status enums,
 * work and product fields, the people involved, printing, and a demand-date range.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

public class StkOutNoticeInput : BasePageInput
{
    public string? BillNo { get; set; }

    public DocumentStatus? DocumentStatus { get; set; }

    /// <summary>
    /// Status, AllocateStatus and RealAllocateStatus are separate enums, and each can be filtered
    /// on its own.
    /// </summary>
    public StkOutNoticeStatus? Status { get; set; }

    public StkOutNoticeAllocateStatus? AllocateStatus { get; set; }

    /// <summary>
    /// EntryStatus takes a list of entry statuses rather than a single value.
    /// </summary>
    public List<StkOutNoticeEntryStatus>? EntryStatus { get; set; }

    public StkOutNoticeRealAllocateStatus? RealAllocateStatus { get; set; }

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

    public string? ContainerNumber { get; set; }

    public string? OwnerNumber { get; set; }

    public string? OwnerName { get; set; }

    public string? SrcBillNo { get; set; }

    public PushFlag? PushFlag { get; set; }

    public string? WorkBillNo { get; set; }

    public string? ReceiveAddress { get; set; }

    public List<string>? WorkGroup { get; set; }

    /// <summary>
    /// IsCjllsq is a plain bool, so unlike the nullable filters it is false whenever the caller
    /// omits it.
    /// </summary>
    public bool IsCjllsq { get; set; }

    public string? ProductMaterialNumber { get; set; }

    public string? ProductMaterialName { get; set; }

    public string? CreateUserName { get; set; }

    public string? PickupUserName { get; set; }

    /// <summary>
    /// IsPrinted is a nullable bool, whereas StkInStockInput uses a PrintStatus named IsPrint.
    /// </summary>
    public bool? IsPrinted { get; set; }

    /// <summary>
    /// DemandDateBegin and DemandDateEnd bound the demand date, separately from DateBegin/DateEnd.
    /// </summary>
    public DateTime? DemandDateBegin { get; set; }

    public DateTime? DemandDateEnd { get; set; }
}
