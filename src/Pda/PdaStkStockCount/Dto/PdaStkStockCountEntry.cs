using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.PdaStkStockCount.Dto;

/// <summary>
/// Session copy of a count bill line. ScanQty and IncludeBarcodes track what has been matched so
/// far, and IsNew marks lines added during the count.
/// </summary>
public class PdaStkStockCountEntry
{
    /// <summary>
    /// 分录ID
    /// </summary>
    public string DetailId { get; set; }

    /// <summary>
    /// 是否新增
    /// </summary>
    public bool IsNew { get; set; }

    /// <summary>
    /// 盘点分录
    /// </summary>
    public StkStockCountEntry Entry { get; set; }

    /// <summary>
    /// 已扫描
    /// </summary>
    public decimal ScanQty { get; set; }

    /// <summary>
    /// 包含的条码
    /// </summary>
    public List<PdaLocalBillBarcode> IncludeBarcodes { get; set; }
}
