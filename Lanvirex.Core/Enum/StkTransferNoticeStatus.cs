namespace Lanvirex.Core.Enum;

public enum StkTransferNoticeStatus
{
}
