using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class PrdDispatch : BillEntityBase
{
    public static object[] BillNo { get; set; }
    public static string MiBillNo { get; set; }
    public static DateTime BeginDate { get; set; }
    public static DateTime EndDate { get; set; }
    public static bool IsOutSrc { get; set; }
    public static bool IsRework { get; set; }
    public static string OperNumber { get; set; }
    public static string OperName { get; set; }
    public static bool IsCancel { get; set; }
    public static string DispatchStatus { get; set; }
    public static decimal DispatchQty { get; set; }
    public static decimal FinishQty { get; set; }
    public static int OutSrcQty { get; set; }
    public static string Memo { get; set; }
    public static decimal OperQty { get; set; }
    public static string EquipmentName { get; set; }
    public long Id { get; set; }
    public DocumentStatus DocumentStatus { get; set; }
    public long MiId { get; set; }
    public long MiEntryId { get; set; }
    public long MaterialId { get; set; }
    public long DepartmentId { get; set; }
    public int OperNo { get; set; }
    public long OperId { get; set; }
    public long UnitId { get; set; }
    public DateTime CreateTime { get; set; }
    public long? OpEmpId { get; set; }
    public long? DpEmpId { get; set; }
    public long? EquipmentId { get; set; }
    public string BuildTranCode { get; set; }
    public long DispatchId { get; set; }
    public long EntryId { get; set; }
}
