namespace Lanvirex.Core.Entity;

public class BdWhAreaLoc
{
    public static long WhAreaId { get; set; }
    public static string WhAreaNumber { get; set; }
    public static string WhAreaName { get; set; }
    public static long WhLocId { get; set; }
    public static string WhLocNumber { get; set; }
    public static string WhLocName { get; set; }
    public static string WhAreaLoc { get; set; }
}
