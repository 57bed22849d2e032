/*
 * Carries the inputs of a single barcode change in one object: the quantity operated and its type,
 * the new status, batch and dates, related and source bill references, and source and destination
 * area, location and owner. Most fields share names with BdBarcodeLog columns. The references here
 * are Ids only, with no navigation properties.
 */
using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 一次条码变动的说明（交给条码服务 UpdateBarcodeInfo 执行并记日志，非表）
/// </summary>
public class BdBarcodeChange
{
    public long? OpTranId { get; set; }
    public long BarcodeId { get; set; }
    public decimal OpQty { get; set; }
    /// <summary>
    /// Goes with OpQty; BdBarcodeLog has no column for this type, so it exists only on this change
    /// object.
    /// </summary>
    public OpQtyType OpQtyType { get; set; }
    public BdBarcodeStatus CurStatus { get; set; }
    public string BatchNo { get; set; }
    public DateTime? ProduceDate { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public string RelBillKey { get; set; }
    public long? RelBillId { get; set; }
    public long? RelBillEntryId { get; set; }
    public string RelBillNo { get; set; }
    public string RelBillType { get; set; }
    public int? RelBillEntrySeq { get; set; }
    public long? SrcWhAreaId { get; set; }
    public long? SrcWhLocId { get; set; }
    public long? DestWhAreaId { get; set; }
    public long? DestWhLocId { get; set; }
    /// <summary>
    /// The owner Ids, OkNg and IsRepair also have no matching column in BdBarcodeLog.
    /// </summary>
    public long? SrcOwnerId { get; set; }
    public long? DestOwnerId { get; set; }
    /// <summary>为真时不改条码的最后执行单据信息</summary>
    public bool NotUpdateLastExecBillInfo { get; set; }
    public string OkNg { get; set; }
    public bool? IsRepair { get; set; }
    public string SrcBillKey { get; set; }
    public string SrcBillType { get; set; }
    public long? SrcBillId { get; set; }
    public long? SrcBillEntryId { get; set; }
    public string SrcBillNo { get; set; }
    public int? SrcBillEntrySeq { get; set; }
}
