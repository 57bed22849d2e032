namespace Lanvirex.Core.Entity;

public class ProjBoxCodeParseRule : BdEntityBase
{
    public bool IsScript { get; set; }
    public long? Id { get; set; }
    public string Script { get; set; }
    public IEnumerable<object> Details { get; set; }
    public string OuterBoxCode { get; set; }
    public string InnerBoxCode { get; set; }
}
