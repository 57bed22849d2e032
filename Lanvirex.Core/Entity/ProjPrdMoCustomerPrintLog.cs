namespace Lanvirex.Core.Entity;

public class ProjPrdMoCustomerPrintLog : BillEntityBase
{
    public long Id { get; set; }
    public string SeriesNo { get; set; }
    public string WeekNo { get; set; }
    public string SizeColor { get; set; }
    public long EsBillId { get; set; }
    public long EsBillEntryId { get; set; }
    public string BillNo { get; set; }
    public string EsBillNo { get; set; }
    public long MaterialId { get; set; }
    public long CustomerId { get; set; }
    public long ReportTemplateId { get; set; }
}
