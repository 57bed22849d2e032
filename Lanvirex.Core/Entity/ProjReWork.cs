namespace Lanvirex.Core.Entity;

public class ProjReWork : BdEntityBase
{
    public DateTime CreateTime { get; set; }
    public long Id { get; set; }
    public string Number { get; set; }
    public string Name { get; set; }
    public DateTime Date { get; set; }
    public string Classes { get; set; }
    public string ReWorkBrand { get; set; }
    public string LineBrand { get; set; }
    public string LineBrandName { get; set; }
    public string LineBrandSpec { get; set; }
    public string OperNo { get; set; }
    public string DefectNo { get; set; }
    public string FindDefect { get; set; }
    public string DefectPosition { get; set; }
    public string DefectDescription { get; set; }
    public long BadQty { get; set; }
    public string HandleMode { get; set; }
    public string Memo { get; set; }
    public int MaterialId { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public string MaterialSpec { get; set; }
    public string BatchNo { get; set; }
    public string Barcode { get; set; }
    public int BarcodeId { get; set; }
    public string ReWorkCardNo { get; set; }
    public string Operator { get; set; }
    public string MoBillNo { get; set; }
}
