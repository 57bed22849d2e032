namespace Lanvirex.Core.Enum;

/// <summary>
/// 物料分组排产优先级
/// </summary>
public enum BdMaterialGroupPriority
{
    None = 0,
}
