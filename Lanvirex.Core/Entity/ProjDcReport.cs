namespace Lanvirex.Core.Entity;

public class ProjDcReport : BdEntityBase
{
    public DateTime? CreateTime { get; set; }
    public string PdaDevice { get; set; }
    public string MaterialNumber { get; set; }
    public long Id { get; set; }
    public string Number { get; set; }
    public string Name { get; set; }
    public string MoBillNo { get; set; }
    public string MaterialName { get; set; }
    public string MaterialSpec { get; set; }
    public string ErpEmp { get; set; }
    public string ErpMo { get; set; }
    public string ErpDeviceType { get; set; }
    public string PdaEmp { get; set; }
    public string PdaMo { get; set; }
    public string PdaDeviceType { get; set; }
}
