using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 用户模型设置: one row per user, model key and other key, the settings as JSON
/// </summary>
[SugarTable(null, "用户模型设置")]
public class SysModelPdaBarUc : EntityBaseId
{
    [SugarColumn(IsNullable = true, ColumnDataType = "text")]
    public string ModelContent { get; set; }
    public string ModelKey { get; set; }
    [SugarColumn(IsNullable = true)]
    public string OtherKey { get; set; }
    public long UserId { get; set; }
}
