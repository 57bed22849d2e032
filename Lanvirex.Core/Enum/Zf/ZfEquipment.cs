namespace Lanvirex.Core.Enum.Zf;

/// <summary>
/// 点检设备（取值与名称由数据字典 ZfEquipment 维护）
/// </summary>
public enum ZfEquipment
{
}
