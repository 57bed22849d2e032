using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.PdaStkStockCount.Dto;

/// <summary>
/// 盘点单扫码输入
/// </summary>
public class PdaStkStockCountScanBarcodeInput
{
    /// <summary>
    /// 条码
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 首选库区库位
    /// </summary>
    public FirstStockType FirstStockType { get; set; }

    /// <summary>
    /// 条码操作类型
    /// </summary>
    public ScanBarcodeType ScanBarcodeType { get; set; }
 
    /// <summary>
    /// 是否为重复条码
    /// </summary>
    public bool IsRepeat { get; set; }

    /// <summary>
    /// 修改数量
    /// </summary>
    public decimal? ModifyQty { get; set; }

    /// <summary>
    /// 是否从待确认列表中移出
    /// </summary>
    public bool RemoveFromWaitingList { get; set; }
}
