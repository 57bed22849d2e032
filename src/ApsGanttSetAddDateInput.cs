namespace Lanvirex.Application;

public class ApsGanttSetAddDateInput
{
    public DateTime StartDate { get; set; }
    public int Days { get; set; }
}
