using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

public class ProjWeldingData : BdEntityBase
{
    public string MoBillNo { get; set; }
    public long Id { get; set; }
    public long TenantId { get; set; }
    public string? Number { get; set; }
    public string Name { get; set; }
    public string? MaterialNumber { get; set; }
    public string? MaterialName { get; set; }
    public int ActualQty { get; set; }
}
