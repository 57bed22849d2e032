namespace Lanvirex.Core.Enum;

public enum PrdProdStatus
{
    已下达,
    已完工,
    强制关闭,
}
