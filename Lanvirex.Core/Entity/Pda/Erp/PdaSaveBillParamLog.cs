namespace Lanvirex.Core.Entity.Pda.Erp;

public class PdaSaveBillParamLog
{
    public static DateTime CreateTime { get; set; }
    public static string Param { get; set; }
    public static string Result { get; set; }
    public static string SourceKey { get; set; }
    public static string TargetKey { get; set; }
    public static string TargetBillNo { get; set; }
    public static string CreateUserName { get; set; }
    public static long TranId { get; set; }
    public static bool IsSuccess { get; set; }
    public static string? Extra1 { get; set; }
    public static string Extra2 { get; set; }
    public static string Extra3 { get; set; }
    public string TargetBillId { get; set; }
    public long CreateUserId { get; set; }
    public long Id { get; set; }
}
