/*
 * Adds only the input mode to EsBdEntityBase, and BdAuxProp rows point here through AuxPropTypeId.
 */
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 辅助属性类型：文本输入，或从其辅助属性中选择
/// </summary>
[SugarTable("Bd_AuxPropType", "辅助属性类型")]
public class BdAuxPropType : EsBdEntityBase
{
    [SugarColumn(ColumnDescription = "录入方式")]
    public BdAuxPropTypeInputType InputType { get; set; }
}
