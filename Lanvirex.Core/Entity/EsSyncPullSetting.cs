using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class EsSyncPullSetting : EntityBase
{
    public static string Number { get; set; }
    public static string Name { get; set; }
    public static string EsType { get; set; }
    public static DateTime LastPullTime { get; set; }
    public static string EsBizFilter { get; set; }
    public static string Memo { get; set; }
    public static DateTime? CreateTime { get; set; }
    public string EsBizKey { get; set; }
    public long Id { get; set; }
}
