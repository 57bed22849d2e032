using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class ProjPressLineData : BdEntityBase
{
    public long Id { get; set; }
    public long TenantId { get; set; }
    public string? Number { get; set; }
    public string Name { get; set; }
    public string MoBillNo { get; set; }
    public string Status { get; set; }
    public List<ProjPressLineDataSolside> Solside1 { get; set; }
    public List<ProjPressLineDataSolside> Solside2 { get; set; }
    public string DcPdaEmp { get; set; }
    public string Barcode { get; set; }
    public static string MaterialNumber { get; set; }
    public static string DeviceNo { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static DateTime? BeginDate { get; set; }
    public static DateTime? EndDate { get; set; }
    public static decimal QualifiedQty { get; set; }
    public static decimal ProduceQty { get; set; }
    public static string Operator { get; set; }
    public static string MaterialName { get; set; }
    public string ErrorMsg { get; set; }
}
