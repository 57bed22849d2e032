using Admin.NET.Core;

namespace Lanvirex.Core.Entity.Prd;

public class PrdColorBoxCheckRecord : EntityBase
{
    public long Id { get; set; }
    public long BarcodeId { get; set; }
    public string BarcodeCode { get; set; }
    public string BoxBarcodeCode { get; set; }
    public DateTime CreateTime { get; set; }
    public string ReportTemplateName { get; set; }
    public DateTime VerificationTime { get; set; }
}
