/*
 * Stores a schedule snapshot under a Version label with an IsTemp flag, and Data is mapped to a
 * text column type to hold the JSON.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>排程版本：保存某时刻的排程数据（JSON）</summary>
[SugarTable(null, "排程版本")]
public class ApsMiVersion : EntityTenant
{
    public string Version { get; set; }
    public bool IsTemp { get; set; }
    [SugarColumn(ColumnDataType = "text")]
    public string Data { get; set; }
}
