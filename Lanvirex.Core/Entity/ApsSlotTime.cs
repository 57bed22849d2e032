/*
 * Holds one nullable changeover time value, which ApsSlotTimeRecord refers to through
 * ApsSlotTimeId.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>作业切换时间</summary>
[SugarTable(null, "作业切换时间")]
public class ApsSlotTime : EntityTenant
{
    public decimal? Time { get; set; }
}
