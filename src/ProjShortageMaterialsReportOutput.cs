/*
 * Defines one row of the shortage materials report as a plain data class. The Magicodes exporter
 * reads each ExporterHeader attribute to name a column, and leaves out any property marked
 * IsIgnore. Ids, names and the bill type are hidden this way, while bill numbers, codes and
 * quantities become columns.
 */
using Magicodes.ExporterAndImporter.Core;

namespace Lanvirex.Application;

/// <summary>
/// 缺料报告输出模型
/// </summary>
public class ProjShortageMaterialsReportOutput
{
    /// <summary>
    /// IsIgnore only keeps this key out of the exported sheet; the value still stays on the object.
    /// </summary>
    [ExporterHeader(DisplayName = "出库通知单Id", IsIgnore = true)]
    public long Id { get; set; }

    [ExporterHeader(DisplayName = "出库通知单明细Id", IsIgnore = true)]
    public long EntryId { get; set; }

    /// <summary>
    /// The null! initializer only silences nullable warnings, so the string stays null until it is
    /// assigned.
    /// </summary>
    [ExporterHeader(DisplayName = "源单编号")]
    public string SourceBillNo { get; set; } = null!;

    [ExporterHeader(DisplayName = "班组")]
    public string WorkGroup { get; set; } = null!;

    [ExporterHeader(DisplayName = "单据类型", IsIgnore = true)]
    public string BillType { get; set; } = null!;

    [ExporterHeader(DisplayName = "工单号")]
    public string WorkBillNo { get; set; } = null!;

    [ExporterHeader(DisplayName = "物料Id", IsIgnore = true)]
    public long MaterialId { get; set; }

    [ExporterHeader(DisplayName = "物料编码")]
    public string MaterialNumber { get; set; } = null!;

    [ExporterHeader(DisplayName = "物料名称", IsIgnore = true)]
    public string MaterialName { get; set; } = null!;

    [ExporterHeader(DisplayName = "成品物料Id", IsIgnore = true)]
    public long ProductMaterialId { get; set; }

    [ExporterHeader(DisplayName = "成品物料编码")]
    public string ProductMaterialNumber { get; set; } = null!;

    [ExporterHeader(DisplayName = "成品物料名称", IsIgnore = true)]
    public string ProductMaterialName { get; set; } = null!;

    [ExporterHeader(DisplayName = "数量")]
    public decimal Qty { get; set; }

    [ExporterHeader(DisplayName = "实际分配数量")]
    public decimal AllocateQty { get; set; }

    [ExporterHeader(DisplayName = "已出库数量")]
    public decimal OutQty { get; set; }

    /// <summary>
    /// Stored as given; nothing here derives it from Qty or OutQty.
    /// </summary>
    [ExporterHeader(DisplayName = "剩余出库数量")]
    public decimal RemainOutQty { get; set; }

    [ExporterHeader(DisplayName = "单位Id", IsIgnore = true)]
    public long UnitId { get; set; }

    /// <summary>
    /// The unit code is exported, while its Id and name stay hidden.
    /// </summary>
    [ExporterHeader(DisplayName = "单位编码")]
    public string UnitNumber { get; set; } = null!;

    [ExporterHeader(DisplayName = "单位名称", IsIgnore = true)]
    public string UnitName { get; set; } = null!;

    [ExporterHeader(DisplayName = "提前出库数量")]
    public decimal AheadOutQty { get; set; }

    [ExporterHeader(DisplayName = "提前出库工单号")]
    public string AheadWorkBillNo { get; set; } = null!;
}
