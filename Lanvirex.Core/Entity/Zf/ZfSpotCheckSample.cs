using Lanvirex.Core.Entity;

namespace Lanvirex.Core.Entity.Zf;

public class ZfSpotCheckSample : BdEntityBase
{
    public string Number { get; set; }
    public string Barcode { get; set; }
    public string Name { get; set; }
    public static string PartNumber { get; set; }
    public static string Equipment { get; set; }
    public static string InspectionDescription { get; set; }
    public static string Status { get; set; }
}
