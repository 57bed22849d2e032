namespace Lanvirex.Core.Entity.Cloud;

public class ErpCloudApiCallLog
{
    public static DateTime BeginTime { get; set; }
    public static DateTime EndTime { get; set; }
    public static string Content { get; set; }
    public static string Result { get; set; }
    public static string ActionName { get; set; }
    public static long? RelateTranId { get; set; }
    public static string AccountNumber { get; set; }
    public static string K3LoginUser { get; set; }
    public static int UseTime { get; set; }
    public long Id { get; set; }
    public string ClientId { get; set; }
}
