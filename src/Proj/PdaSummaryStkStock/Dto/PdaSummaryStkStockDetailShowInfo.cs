/*
 * Adds a label count, BarcodeCount, to the fields inherited from PdaStockCountDetailShowInfo.
 */
using Lanvirex.Application.Pda.StockCount.Data;

namespace Lanvirex.Application.Proj.PdaSummaryStkStock.Dto
{
    public class PdaSummaryStkStockDetailShowInfo : PdaStockCountDetailShowInfo
    {
        /// <summary>
        /// 标签数量
        /// </summary>
        public int BarcodeCount { get; set; }
    }
}
