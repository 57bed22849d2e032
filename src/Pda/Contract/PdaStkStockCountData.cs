using Lanvirex.Application.Pda.Proxy.Dto;

namespace Lanvirex.Application.Pda.Contract;

public class PdaStkStockCountData
{
    public PdaLocalBillStockInfo StockInfo { get; set; }
    public int StkStockCount { get; set; }
    public IEnumerable<object> Barcodes { get; set; }
    public long TranId { get; set; }
    public IEnumerable<object> StkStockCountEntries { get; set; }
    public string WaitingConfirmBarcodes { get; set; }
    public PdaApiPagination DetailPagination { get; set; }
    public PdaApiPagination BarcodePagination { get; set; }
    public IEnumerable<object> StkStockCountStockEntries { get; set; }
}
