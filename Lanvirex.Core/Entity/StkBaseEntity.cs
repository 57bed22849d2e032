namespace Lanvirex.Core.Entity;

public class StkBaseEntity
{
    public static bool IsForbid { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static string CreateUserName { get; set; }
    public static DateTime? UpdateTime { get; set; }
    public static string UpdateUserName { get; set; }
}
