using Lanvirex.Core.Entity;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Proxy.Dto;

namespace Lanvirex.Application.Service.Pda.Proj.PdaStkStockCycle;

/// <summary>
/// Pda 循环盘点 API 接口数据类
/// </summary>
public class PdaStkStockCycleData : IPdaData
{
    /// <summary>
    /// 模块编码
    /// </summary>
    public string ModelKey { get; set; }

    /// <summary>
    /// 事务ID（主单ID）大于0是修改
    /// </summary>
    public long TranId { get; set; }

    /// <summary>
    /// 操作的用户ID
    /// </summary>
    public long UserId { get; set; }

    /// <summary>
    /// 是否空数据
    /// </summary>
    public bool IsEmptyData()
    {
        // Only pending barcodes decide emptiness. A session that holds a count document, detail
        // rows or a shown row, but no barcodes, still counts as empty, so empty here means nothing
        // is waiting to be saved.
        return Barcodes.Count == 0;
    }

    /// <summary>
    /// 盘点单数据
    /// </summary>
    public StkStockCount StkStockCount { get; set; }

    /// <summary>
    /// 显示的数据
    /// </summary>
    public PdaShow DataShow { get; set; } = new PdaStkStockCycleShow();

    /// <summary>
    /// 临时保存的条码
    /// </summary>
    public List<PdaLocalBillBarcode> Barcodes { get; set; } = new List<PdaLocalBillBarcode>();

    /// <summary>
    /// 明细清单数据
    /// </summary>
    public List<PdaStkStockCycleDetailShowInfo> Details { get; set; } = new List<PdaStkStockCycleDetailShowInfo>();

    /// <summary>
    /// 单个明细
    /// </summary>
    public PdaStkStockCycleDetailShowInfo DataList { get; set; } = new PdaStkStockCycleDetailShowInfo();

    /// <summary>
    /// 单据明细列表分页
    /// </summary>
    public PdaApiPagination DetailPagination { get; set; } = new PdaApiPagination();

    /// <summary>
    /// 盘点通知单查询条码列表分页
    /// </summary>
    public PdaApiPagination BarcodePagination { get; set; } = new PdaApiPagination();

    /// <summary>
    /// PDA 本地分页
    /// </summary>
    public PdaApiPagination LocalPage = new PdaApiPagination();
}

/// <summary>
/// 盘点单缓存条码
/// </summary>
public class WaitingConfirmBarcode
{
    /// <summary>
    /// The count document this barcode waits under. Nothing in this class links it to a session's
    /// TranId; they match only by value.
    /// </summary>
    public long TranId { get; set; }
    public BdBarcode Barcode { get; set; }
}
