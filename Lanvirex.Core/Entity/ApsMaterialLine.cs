namespace Lanvirex.Core.Entity;

public class ApsMaterialLine
{
    public long LineId { get; set; }
    public long MaterialId { get; set; }
    public int Id { get; set; }
    public string Line { get; set; }
    public string Material { get; set; }
    public int WorkingMinutes { get; set; }
}
