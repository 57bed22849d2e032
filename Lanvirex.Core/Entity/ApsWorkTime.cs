/*
 * Each row adds one CurDate to the set of dates that scheduling may use.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>工作日：排程只排在这些日期</summary>
[SugarTable(null, "工作日")]
public class ApsWorkTime : EntityTenant
{
    public DateTime CurDate { get; set; }
}
