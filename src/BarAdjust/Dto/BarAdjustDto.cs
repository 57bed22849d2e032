using Lanvirex.Core.Entity;

namespace Lanvirex.Application.BarAdjust.Dto;

/// <summary>
/// 条码单据号调整请求
/// </summary>
public class BarAdjust2BillNoInput
{
    /// <summary>
    /// 单据号
    /// </summary>
    public string BillNo { get; set; }
}

/// <summary>
/// 单据调整信息
/// </summary>
public class BarAdjustInfo
{
    /// <summary>
    /// 条码主记录
    /// </summary>
    public List<BarBarcode> BarBarcodes { get; set; }

    /// <summary>
    /// 条码记录
    /// </summary>
    public List<BarBarcodeLog> BarBarCcodeLogs { get; set; }
}
