namespace Lanvirex.Core.Entity;

public class ProjQcSchemaEntry : BdEntityBase
{
    public DateTime CreateTime { get; set; }
    public string CompareSymbol { get; set; }
    public int CheckQty { get; set; }
    public int TargetValQ { get; set; }
    public int DownLimitQ { get; set; }
    public int UpLimitQ { get; set; }
    public long ProjQcSchemaId { get; set; }
    public string Number { get; set; }
    public string BillNo { get; set; }
    public string Name { get; set; }
    public bool IsSuccess { get; set; }
    public long InspectItemId { get; set; }
    public string InspectItemNumber { get; set; }
    public string InspectItemName { get; set; }
    public long InspectMethodId { get; set; }
    public string InspectMethodNumber { get; set; }
    public string InspectMethodName { get; set; }
    public long QualityStdId { get; set; }
    public string QualityStdNumber { get; set; }
    public string QualityStdName { get; set; }
    public long InspectInstrumentId { get; set; }
    public string InspectInstrumentNumber { get; set; }
    public string InspectInstrumentName { get; set; }
    public long MaterialId { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public long DetailMaterialId { get; set; }
    public string DetailMaterialNumber { get; set; }
    public string DetailMaterialName { get; set; }
    public string DetailMaterialSpec { get; set; }
    public string MoBillNo { get; set; }
    public int Stage { get; set; }
}
