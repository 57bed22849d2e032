namespace Lanvirex.Application;

public class ApsGanttReScheduleInput
{
    public List<long> LineIds { get; set; }
}
