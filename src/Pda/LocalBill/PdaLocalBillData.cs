/*
 * Holds the cached state of one local bill PDA session: source bill heads and details, the scanned
 * head and details, barcodes, an include-barcode map keyed by a composed string, printable
 * barcodes and free-form extension arguments, together with the show object built for display.
 * Only the scanned details decide emptiness, so a session that has source data or barcodes but no
 * scan details still counts as empty.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.LocalBill;

public class PdaLocalBillData : IPdaData
{
    public string ModelKey { get; set; }

    public long TranId { get; set; }

    public long UserId { get; set; }

    /// <summary>
    /// Each data object gets its own PdaLocalBillShow instance by default, so sessions never share
    /// one display object.
    /// </summary>
    public PdaShow DataShow { get; set; } = new PdaLocalBillShow();

    /// <summary>
    /// A count can never be negative, so this is true exactly when no scan detail has been recorded
    /// yet.
    /// </summary>
    public bool IsEmptyData()
    {
        return ScanDetails.Count <= 0;
    }

    /// <summary>
    /// 该对象保存的是转换后的库存流水的部分信息, 用以进行截面切割/库存分片
    /// </summary>
    public PdaLocalBillStockInfo StockInfo { get; set; } = new();

    /// <summary>
    /// 源单据表头数据
    /// </summary>
    public List<PdaLocalBillSourceHead> SourceHeads { get; } = new();

    /// <summary>
    /// 源单据项目数据
    /// </summary>
    public List<PdaLocalBillSourceDetail> SourceDetails { get; } = new();

    /// <summary>
    /// 扫描单据表头数据
    /// </summary>
    public PdaLocalBillScanHead ScanHead { get; set; } = new();

    /// <summary>
    /// 扫描单据项目数据
    /// </summary>
    public List<PdaLocalBillScanDetail> ScanDetails { get; } = new();

    /// <summary>
    /// These collections have getters only, so callers fill or clear them in place and cannot
    /// replace them.
    /// </summary>
    public List<PdaLocalBillBarcode> BarcodeList { get; } = new();

    /// <summary>
    /// 条码包含条码字典 <BillNo+ItemId+ItemEntryId(+SecOrderDetailEntryId), List<包含条码: IncludeBarcode+IncludeQty后面用>>
    /// </summary>
    public Dictionary<string, List<PdaLocalBillIncludeBarcode>> DetailIncludeBarcodes { get; } = new();

    public Dictionary<string, object> ExtendArgs { get; set; } = new();

    public string BillModelKey { get; set; }

    /// <summary>
    /// 可打印的条码
    /// </summary>
    public List<PdaLocalBillPrintBarcode> PrintsBarcodes { get; set; } = new();

    public DateTime CreateDateTime { get; set; }

    /// <summary>
    /// 是否隐藏完成的数量
    /// </summary>
    public bool IsHideFinishScanQty { get; set; }

    /// <summary>
    /// The creation time is stamped once, in local time rather than UTC.
    /// </summary>
    public PdaLocalBillData()
    {
        CreateDateTime = DateTime.Now;
    }
}

/// <summary>
/// LocalBill的UserConfig实体，其实为了复用而已
/// </summary>
public class PdaLocalBillDataUserConfig : Service.Contract.IModelUserConfig
{
    /// <summary>
    /// Carries the same flag as PdaLocalBillData.IsHideFinishScanQty.
    /// </summary>
    public bool IsHideFinishScanQty { get; set; }
}
