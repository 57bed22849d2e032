namespace Lanvirex.Core.Entity;

public class BdOrganization : BdEntityBase
{
    public int Id { get; set; }
    public string Number { get; set; }
    public string Name { get; set; }
    public string EsNumber { get; set; }
    public bool IsForbid { get; set; }
    public string EsId { get; set; }
}
