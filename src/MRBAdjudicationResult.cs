namespace Lanvirex.Application;

public class MRBAdjudicationResult
{
    public static int TX { get; set; }
    public static int TC { get; set; }
    public static int TH { get; set; }
    public static int GL { get; set; }
    public static int FG { get; set; }
    public static int BF { get; set; }
    public static MRBAdjudicationResult ConditionalReleaseAcceptance { get; set; }
    public static MRBAdjudicationResult ConditionalReleaseRework { get; set; }
}
