using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class EsSyncPushSetting : EntityBase
{
    public static object[] Number { get; set; }
    public static string Name { get; set; }
    public static string EsType { get; set; }
    public static DateTime? LastPushTime { get; set; }
    public static DateTime? CreateTime { get; set; }
    public string EsBizKey { get; set; }
}
