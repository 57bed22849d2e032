namespace Lanvirex.Application.Pda.Contract;

public class PdaRestfulCode
{
    public static int P105 { get; set; }
    public static int P888 { get; set; }
    public static int P999 { get; set; }
    public static int P803 { get; set; }
    public static PdaRestfulCode P101 { get; set; }
    public static PdaRestfulCode P103 { get; set; }
    public static int P202 { get; set; }
}
