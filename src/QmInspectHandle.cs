namespace Lanvirex.Application;

public class QmInspectHandle
{
    public static string InspectHandlePendingProcessing { get; set; }
    public static string Scrap { get; set; }
    public static string Repair { get; set; }
}
