/*
 * Log of one PrdMi split. It records the old and new order ids, the old and new routes, the
 * operation, and the Qty and SplitQty values.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>制令单拆分记录</summary>
[SugarTable(null, "制令单拆分记录")]
public class PrdMiSplitLog : EntityTenant
{
    public long PrdMiId { get; set; }
    public long NewPrdMiId { get; set; }
    public long? RouteId { get; set; }
    public long? NewRouteId { get; set; }
    public long OperId { get; set; }
    public decimal Qty { get; set; }
    public decimal SplitQty { get; set; }
}
