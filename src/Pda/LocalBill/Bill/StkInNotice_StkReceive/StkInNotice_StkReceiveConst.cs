/*
 * Scan data field names as string constants, each equal to its own name through nameof. They match
 * the ScanFiledName side of link mappings: the transfer link, for example, fills
 * Entries.SrcWhArea.Id from WhAreaId and Entries.Qty from ScanQty.
 */
namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkReceive;

/// <summary>扫描数据的字段名, 值即名称</summary>
public static class StkInNotice_StkReceiveConst
{
    public const string SrcBillNo = nameof(SrcBillNo);
    public const string SrcBillId = nameof(SrcBillId);
    public const string DestBillType = nameof(DestBillType);
    public const string MaterialId = nameof(MaterialId);
    public const string MaterialNumber = nameof(MaterialNumber);
    public const string MaterialName = nameof(MaterialName);
    /// <summary>
    /// WhArea and WhLoc fields hold the scanned stock place; DestWhAreaId and DestWhLocId hold the
    /// target place and map to the bill's Dest fields.
    /// </summary>
    public const string WhAreaId = nameof(WhAreaId);
    public const string WhAreaNumber = nameof(WhAreaNumber);
    public const string WhAreaName = nameof(WhAreaName);
    public const string WhLocId = nameof(WhLocId);
    public const string WhLocNumber = nameof(WhLocNumber);
    public const string WhLocName = nameof(WhLocName);
    public const string BatchNo = nameof(BatchNo);
    public const string ProduceDate = nameof(ProduceDate);
    public const string UnitId = nameof(UnitId);
    public const string UnitNumber = nameof(UnitNumber);
    public const string UnitName = nameof(UnitName);
    public const string OwnerId = nameof(OwnerId);
    public const string OwnerNumber = nameof(OwnerNumber);
    public const string OwnerName = nameof(OwnerName);
    public const string SrcBillKey = nameof(SrcBillKey);
    public const string SrcBillEntryId = nameof(SrcBillEntryId);
    public const string SrcBillEntrySeq = nameof(SrcBillEntrySeq);
    public const string SrcTaskId = nameof(SrcTaskId);
    public const string SrcTaskEntryId = nameof(SrcTaskEntryId);
    /// <summary>
    /// Qty is the quantity a source line asks to scan, and ScanQty is the quantity scanned so far;
    /// a line is finished once ScanQty reaches Qty, and ScanQty is submitted as Entries.Qty.
    /// </summary>
    public const string Qty = nameof(Qty);
    public const string ScanQty = nameof(ScanQty);
    public const string Date = nameof(Date);
    /// <summary>
    /// Keeps the spelling WareHouseId; the transfer link maps it to the bill's WarehouseId.
    /// </summary>
    public const string WareHouseId = nameof(WareHouseId);
    public const string DepartmentId = nameof(DepartmentId);
    public const string Note = nameof(Note);
    public const string DestWhAreaId = nameof(DestWhAreaId);
    public const string DestWhLocId = nameof(DestWhLocId);
    public const string ExpiryDate = nameof(ExpiryDate);
    public const string AuxPropValueId = nameof(AuxPropValueId);
}
