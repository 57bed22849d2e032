/*
 * Carries a stock count id, a TranId and a list of submitted detail rows.
 */
using System.Collections.Generic;

namespace Lanvirex.Application
{
    public class StkStockCountSubmitInput
    {
        public long StockCountId { get; set; }

        public long TranId { get; set; }

        public List<StkStockCountSubmitDetail> Details { get; set; }
    }
}
