/*
 * Stores one barcode model under its key, with the model serialized into an unbounded text column.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>条码模型：ModelContent 是模型（BarModel）的 Json</summary>
[SugarTable("Sys_ModelBar", "条码模型")]
public class SysModelBar : EntityBase
{
    /// <summary>
    /// Required, up to 128 characters.
    /// </summary>
    [SugarColumn(ColumnDescription = "模型Key", Length = 128)]
    public string ModelKey { get; set; }

    [SugarColumn(ColumnDescription = "模型名称", Length = 256, IsNullable = true)]
    public string ModelName { get; set; }

    [SugarColumn(ColumnDescription = "模型内容", ColumnDataType = "text", IsNullable = true)]
    public string ModelContent { get; set; }
}
