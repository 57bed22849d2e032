using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class BdContainerLog : EntityBase
{
    public static string ContainerNumber { get; set; }
    public static string Barcode { get; set; }
    public static string LogType { get; set; }
    public static string BatchNo { get; set; }
    public static string CreateUserName { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static long OpTranId { get; set; }
}
