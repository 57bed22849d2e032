namespace Lanvirex.Core.Entity;

public class BdWarehouse : BdEntityBase
{
    public long Id { get; set; }
    public string EsNumber { get; set; }
    public string Number { get; set; }
    public long EsId { get; set; }
    public bool IsForbid { get; set; }
}
