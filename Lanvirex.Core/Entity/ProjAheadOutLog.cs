/*
 * Logs one early or excess issue as a tenant-scoped row. It records the work and notice bills the
 * issue came from, the bills it went beyond, the early task bill, the resulting transfer bill and
 * the material involved. All bill numbers are nullable text of up to 64 characters.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 提前出库记录: 超额/提前领料时占用的工单、通知单、任务与调拨单
/// </summary>
[SugarTable("Proj_AheadOutLog", "提前出库记录")]
public class ProjAheadOutLog : EntityTenant
{
    [SugarColumn(ColumnDescription = "工单号", Length = 64, IsNullable = true)]
    public string WorkBillNo { get; set; }

    [SugarColumn(ColumnDescription = "通知单号", Length = 64, IsNullable = true)]
    public string NoticeBillNo { get; set; }

    [SugarColumn(ColumnDescription = "超出工单号", Length = 64, IsNullable = true)]
    public string OverWorkBillNo { get; set; }

    [SugarColumn(ColumnDescription = "超出通知单号", Length = 64, IsNullable = true)]
    public string OverNoticeBillNo { get; set; }

    [SugarColumn(ColumnDescription = "提前任务单号", Length = 64, IsNullable = true)]
    public string AheadTaskBillNo { get; set; }

    [SugarColumn(ColumnDescription = "调拨单号", Length = 64, IsNullable = true)]
    public string TransferBillNo { get; set; }

    [SugarColumn(ColumnDescription = "物料Id", IsNullable = true)]
    public long? MaterialId { get; set; }

    /// <summary>
    /// Loaded only through SqlSugar navigation by MaterialId, so there is nothing to load when
    /// MaterialId is null.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
}
