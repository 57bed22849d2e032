/*
 * Data for one stock-count transaction: the count bill with its entries and area entries, scanned
 * barcodes and barcodes awaiting confirmation, the current location, and separate paging for
 * details and barcodes. DataShow starts as a stock-count display object. IsEmptyData looks only at
 * the scanned barcodes, so a count that has entries but no scans counts as empty.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.PdaStkStockCount;
using Lanvirex.Application.Pda.PdaStkStockCount.Dto;
using Lanvirex.Application.Service.Pda.Proj.PdaStkStockCycle;
using Lanvirex.Application.Pda.Proxy.Dto;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 盘点的数据: 盘点单, 它的分录和库区, 扫描的条码, 待确认的条码, 当前库位
/// </summary>
public class PdaStkStockCountData : IPdaData
{
    public string ModelKey { get; set; }
    public long TranId { get; set; }
    public long UserId { get; set; }
    public PdaShow DataShow { get; set; } = new PdaStkStockCountShow();

    public StkStockCount StkStockCount { get; set; }
    public List<PdaStkStockCountEntry> StkStockCountEntries { get; set; } = new();
    public List<StkStockCountWhAreaEntry> StkStockCountStockEntries { get; set; } = new();
    public List<PdaLocalBillBarcode> Barcodes { get; set; } = new();
    public List<WaitingConfirmBarcode> WaitingConfirmBarcodes { get; set; } = new();
    public PdaLocalBillStockInfo StockInfo { get; set; }
    public PdaApiPagination DetailPagination { get; set; } = new();
    public PdaApiPagination BarcodePagination { get; set; } = new();

    /// <summary>没有扫描的条码</summary>
    public bool IsEmptyData() => Barcodes.Count == 0;
}
