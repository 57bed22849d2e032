namespace Lanvirex.Application;

public class ApsLineEntryDto
{
    public int UseShiftDurationMinute { get; set; }
    public int ShiftDurationMinute { get; set; }
    public bool UseCapacity { get; set; }
    public bool UseShiftDuration { get; set; }
    public DateTime CurDate { get; set; }
}
