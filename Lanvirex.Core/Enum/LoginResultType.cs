namespace Lanvirex.Core.Enum;

/// <summary>
/// 金蝶登录结果类型
/// </summary>
public enum LoginResultType
{
    Failure = 0,
    Success = 1,
}
