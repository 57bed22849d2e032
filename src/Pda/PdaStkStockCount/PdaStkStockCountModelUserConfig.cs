/*
 * Per-user PDA model configuration for stock counting that stores one stock-count bill id.
 */
using Lanvirex.Application.Service.Contract;

namespace Lanvirex.Application.Pda.PdaStkStockCount
{
	public class PdaStkStockCountModelUserConfig : IModelUserConfig
    {
        public long StockCountBillId { get; set; }
    }
}
