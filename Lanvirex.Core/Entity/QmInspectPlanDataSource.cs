namespace Lanvirex.Core.Entity;

public class QmInspectPlanDataSource
{
    public static string Customer { get; set; }
}
