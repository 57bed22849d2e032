namespace Lanvirex.Core.Enum;

public enum PushFlag
{
    Yes,
    No,
    NotPush,
    NoPush,
    已推送,
    Pushed,
    New,
    未推送,
    Full,
    Wait,
    Default,
    Failed,
    N,
    F,
    UnPushed,
    WaitPush,
    PushFail,
    推送失败,
    推送成功,
    PUSH,
    EsInsert,
}
