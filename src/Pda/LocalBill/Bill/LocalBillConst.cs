/*
 * Field names used by local bill links, as string constants that each equal their own name through
 * nameof, so renaming a constant also changes its value. The names cover the scan head, the source
 * bill head and entries, barcode entries, and the id fields of the bill that is saved.
 */
namespace Lanvirex.Application.Pda.LocalBill.Bill;

/// <summary>本地单据的字段名(单据头, 分录, 扫描数据), 值即名称</summary>
public static class LocalBillConst
{
    public const string ScanHead = nameof(ScanHead);
    public const string Date = nameof(Date);
    public const string Supplier = nameof(Supplier);
    public const string BillNo = nameof(BillNo);
    public const string Id = nameof(Id);
    public const string SrcBillType = nameof(SrcBillType);
    /// <summary>
    /// Entries and BarcodeEntries match the names that LocalBillLinkStkTransfer sets for
    /// SourceEntryName, TargetEntryName and BarcodeEntryName.
    /// </summary>
    public const string Entries = nameof(Entries);
    /// <summary>
    /// Material is an object prefix in mapping paths (Entries.Material.Id); MaterialId is the flat
    /// id written on submit.
    /// </summary>
    public const string Material = nameof(Material);
    public const string SrcWhArea = nameof(SrcWhArea);
    public const string SrcWhLoc = nameof(SrcWhLoc);
    public const string BatchNo = nameof(BatchNo);
    public const string ProduceDate = nameof(ProduceDate);
    public const string Unit = nameof(Unit);
    public const string OwnerId = nameof(OwnerId);
    public const string Owner = nameof(Owner);
    /// <summary>
    /// These source trace names are the fields the transfer link copies from scan data into each
    /// submitted entry.
    /// </summary>
    public const string SrcBillKey = nameof(SrcBillKey);
    public const string SrcBillNo = nameof(SrcBillNo);
    public const string SrcBillId = nameof(SrcBillId);
    public const string SrcBillEntryId = nameof(SrcBillEntryId);
    public const string SrcBillEntrySeq = nameof(SrcBillEntrySeq);
    public const string EntryId = nameof(EntryId);
    public const string Qty = nameof(Qty);
    public const string ExecQty = nameof(ExecQty);
    public const string BarcodeId = nameof(BarcodeId);
    public const string MaterialId = nameof(MaterialId);
    public const string BillType = nameof(BillType);
    public const string WarehouseId = nameof(WarehouseId);
    public const string DepartmentId = nameof(DepartmentId);
    public const string Memo = nameof(Memo);
    public const string SrcWhAreaId = nameof(SrcWhAreaId);
    public const string SrcWhLocId = nameof(SrcWhLocId);
    public const string DestWhAreaId = nameof(DestWhAreaId);
    public const string DestWhLocId = nameof(DestWhLocId);
    public const string ExpiryDate = nameof(ExpiryDate);
    public const string UnitId = nameof(UnitId);
    public const string SrcTaskId = nameof(SrcTaskId);
    public const string SrcTaskEntryId = nameof(SrcTaskEntryId);
    public const string AuxPropValueId = nameof(AuxPropValueId);
    public const string BarcodeEntries = nameof(BarcodeEntries);
}
