namespace Lanvirex.Application.Dtos;

public enum StkFreezeEntryStatus
{
    未执行,
    已解冻,
    部分解冻,
}
