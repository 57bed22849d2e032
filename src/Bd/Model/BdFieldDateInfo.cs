namespace Lanvirex.Application.Bd.Model;

public class BdFieldDateInfo
{
    public static BdFieldDateInfo none { get; set; }
    public static BdFieldDateInfo begin { get; set; }
    public static BdFieldDateInfo end { get; set; }
}
