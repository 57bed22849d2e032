namespace Lanvirex.Core.Enum.Zf;

/// <summary>
/// 样件状态（取值与名称由数据字典 ZfStatus 维护）
/// </summary>
public enum ZfStatus
{
}
