using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class EngDocument : EntityBase
{
    public static object[] FileName { get; set; }
    public static string MaterialNumber { get; set; }
    public static string MaterialName { get; set; }
    public static string OperNumber { get; set; }
    public static string OperName { get; set; }
    public static string FileSuffix { get; set; }
    public static string Status { get; set; }
    public static decimal? Version { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static string CreateUserName { get; set; }
    public long FileId { get; set; }
    public long Id { get; set; }
    public long ApproveUserId { get; set; }
    public string ApproveUserName { get; set; }
    public DateTime ApproveTime { get; set; }
    public long DocumentGroupId { get; set; }
    public long MaterialId { get; set; }
    public long OperId { get; set; }
}
