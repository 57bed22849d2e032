/*
 * A stock-count detail row for display, extended with an integer barcode count.
 */
using Lanvirex.Application.Pda.StockCount.Data;

namespace Lanvirex.Application.Pda.PdaStkStockCount.Dto;
public class PdaStkStockCountDetailShowInfo: PdaStockCountDetailShowInfo
{
    /// <summary>
    /// 条码数量
    /// </summary>
    public int BarcodeCount { get; set; }
}
