using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class ApsMiVersion : EntityBase
{
    public static string Version { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static bool IsTemp { get; set; }
    public static string CreateUserName { get; set; }
    public long Id { get; set; }
    public string Data { get; set; }
}
