using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class PrdOperReport
{
    public long Id { get; set; }
    public long ReportEmpId { get; set; }
    public long MiId { get; set; }
    public long MiEntryId { get; set; }
    public long DispatchId { get; set; }
    public DocumentStatus DocumentStatus { get; set; }
    public List<object> ReportEmp { get; set; }
    public decimal QualifiedQty { get; set; }
    public decimal UnQualifiedQty { get; set; }
    public int FinishQty { get; set; }
    public decimal ActualTime { get; set; }
    public string? DefectReasons { get; set; }
    public string BillNo { get; set; }
    public DateTime? FinishTime { get; set; }
}
