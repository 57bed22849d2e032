namespace Lanvirex.Core.Enum;

public enum StkTransferNoticeAllocateStatus
{
}
