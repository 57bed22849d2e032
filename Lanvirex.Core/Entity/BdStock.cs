namespace Lanvirex.Core.Entity;

public class BdStock : BdEntityBase
{
    public string Number { get; set; }
    public string Name { get; set; }
    public bool IsForbid { get; set; }
    public string EsNumber { get; set; }
    public string EsId { get; set; }
}
