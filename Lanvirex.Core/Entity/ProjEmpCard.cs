namespace Lanvirex.Core.Entity;

public class ProjEmpCard
{
    public long Id { get; set; }
    public string EmployeeNo { get; set; }
    public string Name { get; set; }
    public static long TenantId { get; set; }
    public static bool IsDelete { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static long CreateUserId { get; set; }
    public static string CreateUserName { get; set; }
    public static DateTime? UpdateTime { get; set; }
    public static long UpdateUserId { get; set; }
    public static string UpdateUserName { get; set; }
    public static DateTime? ForbiddenTime { get; set; }
    public static long ForbiddenUserId { get; set; }
    public static string ForbiddenUserName { get; set; }
    public static bool IsForbid { get; set; }
    public static DateTime? ApproveTime { get; set; }
    public static long ApproveUserId { get; set; }
    public static string ApproveUserName { get; set; }
    public static DateTime? CancelTime { get; set; }
    public static long CancelUserId { get; set; }
    public static string CancelUserName { get; set; }
    public static bool IsCancel { get; set; }
    public static long EmpCardId { get; set; }
    public static long MaterialId { get; set; }
    public static string BindJson { get; set; }
}
