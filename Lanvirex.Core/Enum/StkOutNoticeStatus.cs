namespace Lanvirex.Core.Enum;

public enum StkOutNoticeStatus
{
    待出库,
    Create,
}
