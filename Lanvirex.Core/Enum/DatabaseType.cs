namespace Lanvirex.Core.Enum;

/// <summary>
/// 金蝶数据中心的数据库类型
/// </summary>
public enum DatabaseType
{
    MS_SQL_Server,
    Oracle,
}
