namespace Lanvirex.Application;

public class ApsMiToApsMiEntryInput
{
    public long ApsMiId { get; set; }
    public long LineId { get; set; }
    public string MinutesCountType { get; set; }
    public DateTime? OveridedDate { get; set; }
    public bool IsProgressiveRun { get; set; }
}
