namespace Lanvirex.Application.Dtos;

public enum StkInvFreezeLogType
{
    冻结,
    解冻,
}
