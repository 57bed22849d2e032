using Lanvirex.Core.Entity;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Proj.PdaSummaryStkStock;

/// <summary>
/// 盘点单分录
/// </summary>
public class PdaSummaryStkStockEntry
{
    /// <summary>
    /// 单据ID
    /// </summary>
    public string DetailId { get; set; }

    /// <summary>
    /// 是否新建的条目
    /// </summary>
    public bool IsNew { get; set; }

    /// <summary>
    /// 单据分录
    /// </summary>
    public StkStockCountEntry Entry { get; set; }

    /// <summary>
    /// 扫码数量
    /// </summary>
    public decimal ScanQty { get; set; }

    /// <summary>
    /// 统计进了这个分录的条码
    /// </summary>
    public List<Contract.PdaLocalBillBarcode> IncludeBarcodes { get; set; }

}
