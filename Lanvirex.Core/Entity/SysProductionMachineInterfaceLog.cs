namespace Lanvirex.Core.Entity;

public class SysProductionMachineInterfaceLog
{
    public static string InterfaceName { get; set; }
    public static DateTime RequestTime { get; set; }
    public static string Sn { get; set; }
    public static string ResponseCode { get; set; }
    public static bool IsSuccess { get; set; }
    public static string AccessToken { get; set; }
    public static string RequestFrom { get; set; }
    public static string Result { get; set; }
    public static string ClientIp { get; set; }
    public static DateTime ResponseTime { get; set; }
    public static string? ErrorMessage { get; set; }
    public static int ElapsedMs { get; set; }
    public static string RequestBody { get; set; }
    public long Id { get; set; }
}
