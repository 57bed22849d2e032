namespace Lanvirex.Core.Entity;

public class ApsTempMiEntry
{
    public int Qty { get; set; }
    public long Id { get; set; }
    public List<object> ApsMi { get; set; }
    public long ApsMiId { get; set; }
    public int Date { get; set; }
    public long LineId { get; set; }
    public string Color { get; set; }
}
