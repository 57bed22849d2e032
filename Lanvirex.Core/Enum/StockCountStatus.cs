namespace Lanvirex.Core.Enum;

public enum StockCountStatus
{
    已终止,
    盘点结束,
    New,
}
