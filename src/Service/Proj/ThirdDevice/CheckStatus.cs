using System.ComponentModel;

namespace Lanvirex.Application.Service.Proj.ThirdDevice;

/// <summary>
/// 检查状态
/// </summary>
public enum CheckStatus
{
    /// <summary>
    /// 合格
    /// </summary>
    [Description("合格")] OK,

    /// <summary>
    /// 不合格
    /// </summary>
    [Description("不合格")] NG,
}
