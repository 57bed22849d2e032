namespace Lanvirex.Application;

public class MonthDay
{
    public static MonthDay Month { get; set; }
    public static MonthDay Day { get; set; }
}
