namespace Lanvirex.Core.Enum;

/// <summary>
/// 金蝶计量单位舍入类型（FRoundType）
/// </summary>
public enum RoundType
{
    /// <summary>四舍五入</summary>
    Round = 1,
    /// <summary>进位</summary>
    Ceiling = 2,
    /// <summary>舍位</summary>
    Floor = 3,
}
