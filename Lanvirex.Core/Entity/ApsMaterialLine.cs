/*
 * Links one material to one production line with per-piece working minutes and a priority. Line
 * and Material are one-to-one navigations resolved from LineId and MaterialId, and nothing here
 * stops one material from having several line rows.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>物料与产线的对应，含单件工时</summary>
[SugarTable(null, "物料产线")]
public class ApsMaterialLine : EntityTenant
{
    public long LineId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(LineId))]
    public PrdLine Line { get; set; }
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    /// <summary>单件工时（分钟）</summary>
    public int WorkingMinutes { get; set; }
    /// <summary>产线优先级：小的先排，相同优先级的产线可互相替代</summary>
    public int LinePriority { get; set; }
}
