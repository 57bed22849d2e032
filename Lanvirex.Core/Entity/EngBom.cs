namespace Lanvirex.Core.Entity;

public class EngBom : BdEntityBase
{
    public List<object> Entries { get; set; }
    public long MaterialId { get; set; }
    public bool IsForbid { get; set; }
    public DateTime? CreateTime { get; set; }
    public string Number { get; set; }
    public string Name { get; set; }
    public string EsNumber { get; set; }
    public string EsId { get; set; }
    public string MaterialProp { get; set; }
    public long UnitId { get; set; }
}
