/*
 * Defines the row shape of the report on materials near the end of their shelf life and controls
 * how each property is written when the rows are exported to Excel.
 */
using System;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.IE.Core;

namespace Lanvirex.Application;

/// <summary>
/// 保质期快过期物料报表输出参数
/// </summary>
public class ProjShelfLifeMaterialsReportOutput
{
    /// <summary>
    /// IsIgnore keeps Id and MaterialId out of the Excel file while they remain on the row object.
    /// </summary>
    [ExporterHeader(IsIgnore = true, DisplayName = "条码Id")]
    public long? Id { get; set; }

    [ExporterHeader(DisplayName = "序号")]
    public int? Num { get; set; }

    [ExporterHeader(IsIgnore = true, DisplayName = "物料Id")]
    public long? MaterialId { get; set; }

    [ExporterHeader(DisplayName = "物料编码")]
    public string MaterialNumber { get; set; }

    [ExporterHeader(DisplayName = "物料名称")]
    public string MaterialName { get; set; }

    /// <summary>
    /// Written as a date with no time, in a column 20 wide.
    /// </summary>
    [ExporterHeader(DisplayName = "有效期至", Format = "yyyy-MM-dd", Width = 20)]
    public DateTime? ExpiryDate { get; set; }

    [ExporterHeader(DisplayName = "数量")]
    public decimal? Qty { get; set; }

    [ExporterHeader(DisplayName = "库位")]
    public string WhLocNumber { get; set; }

    [ExporterHeader(DisplayName = "剩余天数")]
    public int? DayNum { get; set; }
}
