namespace Lanvirex.Core.Entity.Plc;

public class BdStockTypeMaintenance
{
    public string Number { get; set; }
    public long WhLocId { get; set; }
    public string BusinessType { get; set; }
}
