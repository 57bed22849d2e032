/*
 * Adds check value, result and time to a package log row; SqlSugar ignores them, so they never map
 * to table columns.
 */
namespace Lanvirex.Application;

public class BarPackageLogExportEntry : BarPackageLog
{
    [SugarColumn(IsIgnore = true, ColumnDescription = "检测值")]
    public decimal? CheckValue { get; set; }

    [SugarColumn(IsIgnore = true, ColumnDescription = "检测结果")]
    public string CheckResult { get; set; }

    [SugarColumn(IsIgnore = true, ColumnDescription = "检测时间")]
    public DateTime? CheckTime { get; set; }
}
