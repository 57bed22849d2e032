using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class PrdMi : BillEntityBase
{
    public DateTime? DeliveryTime { get; set; }
    public long MaterialId { get; set; }
    public long Id { get; set; }
    public string BillNo { get; set; }
    public int Qty { get; set; }
    public int HeadFinishQty { get; set; }
    public List<object> Material { get; set; }
    public string FollowLineBillNo { get; set; }
    public BdMaterialGroupPriority MaterialGroupPriority { get; set; }
    public DocumentStatus DocumentStatus { get; set; }
    public string State { get; set; }
    public string OperStatus { get; set; }
    public decimal PlanOutQty { get; set; }
    public decimal StockOutQty { get; set; }
    public decimal FinishQty { get; set; }
    public DateTimeOffset BillDate { get; set; }
    public int OrderNo { get; set; }
    public string? PpBomBillNo { get; set; }
    public long MiId { get; set; }
    public PrdMiStatus Status { get; set; }
    public int MadeQty { get; set; }
    public bool IsPrinted { get; set; }
    public long OrigMiId { get; set; }
    public long? RouteId { get; set; }
    public IEnumerable<PrdMiEntry> Entries { get; set; }
    public static DateTime Date { get; set; }
    public static string EsBillNo { get; set; }
    public static string? OrderBillNo { get; set; }
    public static string BatchNo { get; set; }
    public static string MaterialNumber { get; set; }
    public static string MaterialName { get; set; }
    public static string DepartmentNumber { get; set; }
    public static string DepartmentName { get; set; }
    public static string Entries_OperNumber { get; set; }
    public static string Entries_OperName { get; set; }
    public static string MaterialSpecification { get; set; }
    public static string Entries_OperStatus { get; set; }
    public static string Entries_OperNo { get; set; }
    public static string Entries_IsOutSrc { get; set; }
    public static decimal Entries_OperQty { get; set; }
    public static decimal Entries_DispatchQty { get; set; }
    public static decimal Entries_QualifiedQty { get; set; }
    public static decimal Entries_UnqualifiedQty { get; set; }
    public static decimal Entries_OutSrcQty { get; set; }
    public static string Memo { get; set; }
    public static string UnitName { get; set; }
    public static bool IsRework { get; set; }
    public static string ReworkMiBillNo { get; set; }
    public static string ReworkOperNo { get; set; }
    public static string ReworkOperName { get; set; }
    public string EsId { get; set; }
    public DateTime CreateTime { get; set; }
    public string EsEntryId { get; set; }
    public string PurchaseBillNo { get; set; }
    public int PurchaseBillSeq { get; set; }
    public long UnitId { get; set; }
    public DateTime? PlanFinishDate { get; set; }
    public DateTime? PlanStartDate { get; set; }
    public bool IsExistOper { get; set; }
}
