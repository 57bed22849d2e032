/*
 * Scheduling parameters made up of three day counts for risk warning, schedule start and early
 * completion, a flag for dragging today's schedule, and a VerifiedLimit enum.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>排程基础设置</summary>
[SugarTable(null, "排程基础设置")]
public class ApsSetting : EntityTenant
{
    /// <summary>当天的排程是否可拖动</summary>
    public bool IsMoveToDay { get; set; }
    /// <summary>齐套风险提前天数</summary>
    public int EarlyRiskDays { get; set; }
    /// <summary>从今天起第几天开始排程</summary>
    public int StartScheduleDays { get; set; }
    /// <summary>交期前提前完工天数</summary>
    public int EarlyDays { get; set; }
    public ApsVerifiedLimit VerifiedLimit { get; set; }
}
