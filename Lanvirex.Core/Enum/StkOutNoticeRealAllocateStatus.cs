namespace Lanvirex.Core.Enum;

public enum StkOutNoticeRealAllocateStatus
{
}
