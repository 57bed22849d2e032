namespace Lanvirex.Application;

/// <summary>甘特图日期区间：StartDate 起 Days+2 天</summary>
public class ApsGanttSetAddDateInput
{
    public DateTime StartDate { get; set; }
    public int Days { get; set; }
}
