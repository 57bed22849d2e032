namespace Lanvirex.Core.Entity.Plc;

public class BdAlcoholConcentration
{
    public int? Temperature { get; set; }
    public int? Concentration { get; set; }
}
