using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Proxy.Dto;

namespace Lanvirex.Application.Pda.Proj.ProjReWork;

/// <summary>
///  重工出库提交数据
/// </summary>
public class PdaProjReWorkSubmitInfo
{
    /// <summary>
    /// 物料号码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 虚拟仓
    /// </summary>
    public string StockNumber { get; set; }

    /// <summary>
    /// 实体仓
    /// </summary>
    public string StockLocNumber { get; set; }

    /// <summary>
    /// 实体仓
    /// </summary>
    public string StockLocId { get; set; }

    /// <summary>
    /// 批次号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 生产日期
    /// </summary>
    public DateTime? ProduceDate{ get; set; }

    /// <summary>
    /// 失效日期
    /// </summary>
    public DateTime? ExpiryDate { get; set; }
    /// <summary>
    /// 采购入库单
    /// </summary>
    public string SourceBillId { get; set; }
    /// <summary>
    /// 采购入库单分录
    /// </summary>
    public string SourceBillEntryId { get; set; }
    /// <summary>
    /// 扫描数量
    /// </summary>
    public decimal ScanQty { get; set; }
}

/// <summary>
/// Screen state for rework stock issue: the scanned barcodes, the detail lines and the source
/// header values.
/// </summary>
public class PdaProjReWorkShow : PdaShow
{
    public string SubmitMessage { get; set; }

    public List<PdaApiVanCell> Barcodes = new List<PdaApiVanCell>();

    /// <summary>
    /// Each detail line keeps its own list of barcodes, separate from the screen-level Barcodes
    /// list.
    /// </summary>
    public List<PdaReWorkApiVanCell> Details = new List<PdaReWorkApiVanCell>();

    public Dictionary<string, string> SourceCells = new Dictionary<string, string>();

}
public class PdaReWorkApiVanCell : PdaApiVanCell
{
    public List<PdaApiVanCell> Barcodes { get; set; } = new List<PdaApiVanCell>();
}
