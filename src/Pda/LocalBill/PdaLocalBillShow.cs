using System.Collections.Generic;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.LocalBill;

/// <summary>
/// PDA本地开单界面展示
/// </summary>
public class PdaLocalBillShow: PdaShow
{
    /// <summary>
    /// 源单号
    /// </summary>
    public List<string> SourceBill { get; set; } = new List<string>();

    /// <summary>
    /// 货位号
    /// </summary>
    public string Stock { get; set; }

    /// <summary>
    /// 隐藏扫描完成数量
    /// </summary>
    public bool IsHideFinishScanQty { get; set; }

    /// <summary>
    /// 单据头数据
    /// </summary>
    public PdaLocalBillDataDest DestData { get; set; } = new PdaLocalBillDataDest();

    /// <summary>
    /// 条码数据
    /// </summary>
    public List<PdaBarcodeShowInfo> Barcodes { get; set; } = new List<PdaBarcodeShowInfo>();

    /// <summary>
    /// 可打印的条码(未扫描的)
    /// </summary>
    public List<PdaLocalBillPrintBarcode> PrintsBarcodes { get; set; } = new List<PdaLocalBillPrintBarcode>();

    /// <summary>
    /// 扩展单元格属性数据（只读、可选数据、文本、数字）
    /// </summary>
    public List<PdaCellAttributes> CellAttributes = new List<PdaCellAttributes>();

    /// <summary>
    /// 扩展参数
    /// </summary>
    public Dictionary<string, object> ExtendArgs = new Dictionary<string, object>();
}
