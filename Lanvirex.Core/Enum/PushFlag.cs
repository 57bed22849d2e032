using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 推送标记: whether a bill was pushed to the ERP. The program names the states in several ways (ERP
/// adapters, older versions); the other names are aliases.
/// </summary>
public enum PushFlag
{
    [Description("未推送")]
    No = 0,
    N = No,
    NoPush = No,
    NotPush = No,
    New = No,
    Wait = No,
    WaitPush = No,
    Default = No,
    UnPushed = No,
    未推送 = No,

    [Description("已推送")]
    Full = 1,
    Yes = Full,
    Y = Full,
    Pushed = Full,
    HasPushed = Full,
    E = Full,
    Success = Full,
    PushSuccess = Full,
    PUSH = Full,
    已推送 = Full,
    推送成功 = Full,

    [Description("推送失败")]
    Failed = 2,
    F = Failed,
    PushFail = Failed,
    推送失败 = Failed,

    [Description("来自ERP")]
    EsInsert = 3,
}
