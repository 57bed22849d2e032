namespace Lanvirex.Application.Pda.PalletEx.Dto;

/// <summary>
/// 托状态
/// </summary>
public enum PdaPalletExStatus
{
    /// <summary>
    /// 装入
    /// </summary>
    In = 1 << 0,

    /// <summary>
    /// 转出
    /// </summary>
    Out = 1 << 1,
}
