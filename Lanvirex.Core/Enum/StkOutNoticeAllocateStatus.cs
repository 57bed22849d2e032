namespace Lanvirex.Core.Enum;

public enum StkOutNoticeAllocateStatus
{
    无需分配,
    未分配,
}
