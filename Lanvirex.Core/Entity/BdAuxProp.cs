/*
 * One selectable value under an auxiliary property type, linked by AuxPropTypeId and loaded as
 * AuxPropType.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 辅助属性（某一辅助属性类型下可选的值）
/// </summary>
[SugarTable("Bd_AuxProp", "辅助属性")]
public class BdAuxProp : EsBdEntityBase
{
    [SugarColumn(ColumnDescription = "辅助属性类型Id")]
    public long AuxPropTypeId { get; set; }

    [SugarColumn(ColumnDescription = "辅助属性类型")]
    [Navigate(NavigateType.OneToOne, nameof(AuxPropTypeId))]
    public BdAuxPropType AuxPropType { get; set; }
}
