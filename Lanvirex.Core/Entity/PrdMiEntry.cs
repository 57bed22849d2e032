/*
 * One operation step of a PrdMi. It holds the operation number and status, inspection and
 * equipment switches, quantity counters, emergency-stop and start data, and a large block of
 * order, customer, supplier and barcode fields. Oper is the only navigation declared, and every
 * other link is a plain id. Two properties map to columns with different names.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity.Prd;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>生产制令单工序：工序号、派工与报工数量、急停与开工状态</summary>
[SugarTable(null, "生产制令单工序")]
public class PrdMiEntry : EntryEntityBase
{
    public int OperNo { get; set; }
    public long OperId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(OperId))]
    public EngOper Oper { get; set; }
    public PrdOperStatus OperStatus { get; set; }
    public decimal WorkTime { get; set; }
    public string Memo { get; set; }
    public bool NeedEquipment { get; set; }
    public bool NeedCutter { get; set; }
    public bool IsLastInspect { get; set; }
    public bool IsFirstInspect { get; set; }
    /// <summary>
    /// Nullable, so no first-inspection result can be stored even when IsFirstInspect is true.
    /// </summary>
    public QmInspectResult? FirstInspectResult { get; set; }
    public bool IsOutSrc { get; set; }
    public bool IsPreOperStartCheck { get; set; }
    /// <summary>
    /// These nullable booleans have three states, and null is distinct from false.
    /// </summary>
    public bool? IsBindRawMaterialBarcode { get; set; }
    public bool IsCollectEquipmentImage { get; set; }
    public bool? IsCheckPassStation { get; set; }
    public bool IsEquipmentApiReceive { get; set; }
    /// <summary>手工按路线生成，不是随制令单同步来的</summary>
    public bool IsManualCreate { get; set; }
    /// <summary>本工序应做数量</summary>
    public decimal OperQty { get; set; }
    /// <summary>
    /// The counters are independent columns. Nothing here ties DispatchQty, FinishQty or
    /// QualifiedQty plus UnqualifiedQty to OperQty.
    /// </summary>
    public decimal DispatchQty { get; set; }
    public decimal FinishQty { get; set; }
    public decimal QualifiedQty { get; set; }
    public decimal UnqualifiedQty { get; set; }
    public decimal OutSrcQty { get; set; }
    public decimal TransOutQty { get; set; }
    public decimal ReceiveQty { get; set; }
    public decimal ReworkQty { get; set; }
    public decimal ScrapQty { get; set; }
    /// <summary>
    /// Emergency-stop and start data use the same field names as PrdLine but are kept per
    /// operation, each as a separate column.
    /// </summary>
    public bool IsEmergencyStop { get; set; }
    public DateTime? EmergencyStopTime { get; set; }
    public long? EmergencyStopUserId { get; set; }
    public string EmergencyStopUserName { get; set; }
    public DateTime? StartTime { get; set; }
    public long? StartUserId { get; set; }
    public string StartUserName { get; set; }
    // 以下为拆分制令单时原样复制的字段
    public long ParentId { get; set; }
    public long MiId { get; set; }
    public long MaId { get; set; }
    public long MaEntryId { get; set; }
    /// <summary>
    /// Property MaEntryID is stored in column MaEntryNo, so raw SQL and column lists must use
    /// MaEntryNo.
    /// </summary>
    [SugarColumn(ColumnName = "MaEntryNo")]
    public string MaEntryID { get; set; }
    public long OperationId { get; set; }
    public long WorkshopId { get; set; }
    public long MaterialId { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public string MaterialSpec { get; set; }
    public long OrderId { get; set; }
    public long OrderEntryId { get; set; }
    public int OrderNo { get; set; }
    public int OrderSeq { get; set; }
    public long PpBomId { get; set; }
    public decimal Qty { get; set; }
    public decimal StockOutQty { get; set; }
    public DateTime? PlanStartTime { get; set; }
    public DateTime? PlanEndTime { get; set; }
    public DateTime? ActualStartTime { get; set; }
    public DateTime? ActualEndTime { get; set; }
    public DateTime? DeliveryDate { get; set; }
    public long KingMiEntryId { get; set; }
    /// <summary>
    /// Property KingMiEntryID maps to column KingMiEntryNo, the same renaming as MaEntryID.
    /// </summary>
    [SugarColumn(ColumnName = "KingMiEntryNo")]
    public string KingMiEntryID { get; set; }
    public string ScanBarcodeNo { get; set; }
    /// <summary>
    /// The group, customer and vendor contact blocks each pair an id with a name, a phone and a
    /// text code, all stored as plain columns.
    /// </summary>
    public long GroupContactId { get; set; }
    public string GroupContactName { get; set; }
    public string GroupPhone { get; set; }
    public string WxGroupCode { get; set; }
    public long CustomerContactId { get; set; }
    public string CustomerContactName { get; set; }
    public string CustomerPhone { get; set; }
    public string WxCustomerCode { get; set; }
    public long VendorContactId { get; set; }
    public string VendorContactName { get; set; }
    public string VendorPhone { get; set; }
    public string WxVendorcode { get; set; }
    public string Operator { get; set; }
    public long SaleOrderId { get; set; }
    public long SaleOrderEntryId { get; set; }
    public int SaleOrderNo { get; set; }
    public int SaleOrderSeq { get; set; }
    public bool IsPrintLabel { get; set; }
    public int ScheduleSeq { get; set; }
    public decimal PackageQty { get; set; }
    /// <summary>
    /// Split fields: a decimal quantity and a string split type with no enum behind it.
    /// </summary>
    public decimal SplitQty { get; set; }
    public string BarcodeSplitType { get; set; }
    public string TaskNo { get; set; }
}
