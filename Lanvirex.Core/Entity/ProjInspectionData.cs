using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class ProjInspectionData : BdEntityBase
{
    public string? InspectionType { get; set; }
    public string? UId { get; set; }
    public string DeviceNo { get; set; }
    public long Id { get; set; }
    public long TenantId { get; set; }
    public string? Number { get; set; }
    public string? Name { get; set; }
    public string MoBillNo { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public string Barcode { get; set; }
    public string Status { get; set; }
}
