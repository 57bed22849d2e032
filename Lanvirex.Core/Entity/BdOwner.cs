namespace Lanvirex.Core.Entity;

public class BdOwner : BdEntityBase
{
    public bool IsForbid { get; set; }
    public long Id { get; set; }
    public string Number { get; set; }
    public string NsNumber { get; set; }
    public string Name { get; set; }
    public string NsId { get; set; }
    public string EsNumber { get; set; }
}
