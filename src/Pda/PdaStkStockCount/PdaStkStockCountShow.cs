using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.PdaStkStockCount.Dto;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Pda.StockCount.Data;

namespace Lanvirex.Application.Pda.PdaStkStockCount;
/// <summary>
/// Screen state for the stock-count page. Details and Barcodes each hold one page, set by
/// DetailPagination and BarcodePagination. ScanBarcodeCount and Summary give the totals for the
/// whole bill.
/// </summary>
public class PdaStkStockCountShow : PdaShow
{
    /// <summary>
    /// 盘点单
    /// </summary>
    public string SourceBill { get; set; }

    /// <summary>
    /// 明细分录
    /// </summary>
    public List<PdaStkStockCountDetailShowInfo> Details { get; set; } = [];

    /// <summary>
    /// 已扫描条码
    /// </summary>
    public List<PdaBarcodeShowInfo> Barcodes { get; set; } = [];

    /// <summary>
    /// 汇总信息
    /// </summary>
    public PdaStockCountSummaryShow Summary { get; set; } = new PdaStockCountSummaryShow();

    /// <summary>
    /// 明细分页信息
    /// </summary>
    public PdaApiPagination DetailPagination { get; set; } = new PdaApiPagination();

    /// <summary>
    /// 条码分页信息
    /// </summary>
    public PdaApiPagination BarcodePagination { get; set; } = new PdaApiPagination();

    /// <summary>
    /// 库位显示
    /// </summary>
    public string StockCaption { get; set; }

    /// <summary>
    /// 已扫描条码数量
    /// </summary>
    public int ScanBarcodeCount { get; set; }
}
