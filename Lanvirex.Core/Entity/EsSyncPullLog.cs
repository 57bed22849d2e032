using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class EsSyncPullLog : EntityBase
{
    public static string Number { get; set; }
    public static string EsType { get; set; }
    public static string BillNo { get; set; }
    public static string TargetBillNo { get; set; }
    public static string Message { get; set; }
    public static bool IsSuccess { get; set; }
    public static long TargetBillId { get; set; }
    public static string Param { get; set; }
    public static string Result { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static string CreateUserName { get; set; }
}
