namespace Lanvirex.Core.Entity;

public class ApsLineShiftDurationAdjust : BdEntityBase
{
    public int BeginDate { get; set; }
    public int EndDate { get; set; }
    public int ShiftDuration { get; set; }
    public int LineId { get; set; }
    public long Id { get; set; }
}
