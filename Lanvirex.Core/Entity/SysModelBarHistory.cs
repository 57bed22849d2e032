/*
 * Holds a snapshot of a barcode model in the same three columns as SysModelBar.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>条码模型历史：模型 Key 或内容修改前的版本</summary>
[SugarTable("Sys_ModelBarHistory", "条码模型历史")]
public class SysModelBarHistory : EntityBase
{
    [SugarColumn(ColumnDescription = "模型Key", Length = 128)]
    public string ModelKey { get; set; }

    [SugarColumn(ColumnDescription = "模型名称", Length = 256, IsNullable = true)]
    public string ModelName { get; set; }

    /// <summary>
    /// A text column, so a whole model JSON fits with no length limit.
    /// </summary>
    [SugarColumn(ColumnDescription = "模型内容", ColumnDataType = "text", IsNullable = true)]
    public string ModelContent { get; set; }
}
