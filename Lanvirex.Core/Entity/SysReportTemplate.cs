/*
 * Holds a print template for one function key: a number, a name and the report design JSON, which
 * has no length limit.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>报表模板：某功能（FuncKey）的打印模板，Json 是报表设计</summary>
[SugarTable("Sys_ReportTemplate", "报表模板")]
public class SysReportTemplate : EntityTenant
{
    [SugarColumn(ColumnDescription = "编码", Length = 64, IsNullable = true)]
    public string Number { get; set; }

    [SugarColumn(ColumnDescription = "名称", Length = 256, IsNullable = true)]
    public string Name { get; set; }

    /// <summary>
    /// All columns are nullable and none is marked unique, so one FuncKey may have several
    /// templates.
    /// </summary>
    [SugarColumn(ColumnDescription = "功能点Key", Length = 128, IsNullable = true)]
    public string FuncKey { get; set; }

    [SugarColumn(ColumnDescription = "报表设计Json", ColumnDataType = "text", IsNullable = true)]
    public string? Json { get; set; }
}
