using Admin.NET.Core;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Core.Entity;
using System.Collections.Generic;
using System.Runtime.Loader;
using System.Text.Json.Serialization;

namespace Lanvirex.Application.Pda.Proj.PdaSummaryStkStock;

/// <summary>
/// State of one stock-count scanning session for a TranId and user: the count bill, its detail
/// entries, scanned barcodes and the paging of each list.
/// </summary>
public class PdaSummaryStkStockData : IPdaData
{
    /// <summary>
    /// Key
    /// </summary>
    public string ModelKey { get; set; }

    /// <summary>
    /// 业务
    /// </summary>
    public long TranId { get; set; }

    /// <summary>
    /// 用户ID
    /// </summary>
    public long UserId { get; set; }

    /// <summary>
    /// 明细
    /// </summary>
    public List<PdaSummaryStkStockEntry> StkStockCountEntries { get; set; } = new();

    public List<StkStockCountWhAreaEntry> StkStockCountStockEntries { get; set; } = new();

    /// <summary>
    /// 盘点单
    /// </summary>
    public StkStockCount StkStockCount { get; set; }

    /// <summary>
    /// 条码列表
    /// </summary>
    public List<PdaLocalBillBarcode> Barcodes { get; set; } = new();

    /// <summary>
    /// 库存信息
    /// </summary>
    public PdaLocalBillStockInfo StockInfo { get; set; }

    /// <summary>
    /// The detail list and the barcode list page independently, so each keeps its own pagination
    /// state.
    /// </summary>
    public PdaApiPagination DetailPagination { get; set; } = new PdaApiPagination();

    public PdaApiPagination BarcodePagination { get; set; } = new PdaApiPagination();

    /// <summary>
    /// 界面显示需要用到的
    /// </summary>
    public PdaShow DataShow { get; set; } = new PdaSummaryStkStockShow();

    /// <summary>
    /// 等待确认的条码
    /// </summary>
    public List<WaitingConfirmBarcode> WaitingConfirmBarcodes { get; set; } = new();

    /// <summary>
    /// 班组
    /// </summary>
    public SysDictData TeamsAndGroups { get; set; }

    /// <summary>
    /// 是否为空数据
    /// </summary>
    /// <returns></returns>
    public bool IsEmptyData()
    {
        // Only the detail entries decide emptiness; a loaded count bill, barcodes or waiting
        // barcodes with no entries still count as empty.
        return StkStockCountEntries.Count == 0;
    }
}

/// <summary>
/// A scanned barcode held until the user confirms it, tagged with the TranId it was scanned under.
/// </summary>
public class WaitingConfirmBarcode
{
    /// <summary>
    /// 业务号
    /// </summary>
    public long TranId { get; set; }

    /// <summary>
    /// 等待确认的条码
    /// </summary>
    public BdBarcode Barcode { get; set; }
}
