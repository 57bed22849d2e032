namespace Lanvirex.Application;

public class ApsGanttEventDropInput
{
    public long ApsMiEntryId { get; set; }
    public long MiId { get; set; }
    public int NewDate { get; set; }
    public long NewLineId { get; set; }
    public int Qty { get; set; }
    public long LineId { get; set; }
    public string ResourceId { get; set; }
    public bool IsTemp { get; set; }
}
