namespace Lanvirex.Application.Pda.Enum;

/// <summary>
/// 选择模型类型
/// </summary>
public enum LookupType
{
    /// <summary>基础资料</summary>
    basic,

    /// <summary>源单</summary>
    bill,
}
