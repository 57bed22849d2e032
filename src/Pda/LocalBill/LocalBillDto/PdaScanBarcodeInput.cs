using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.LocalBill.LocalBillDto;

/// <summary>
/// 扫描条码输入类
/// </summary>
public class PdaScanBarcodeInput
{
    /// <summary>
    /// 主键
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 单据分录标识
    /// </summary>
    public long TranId { get; set; }

    /// <summary>
    /// 条码
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 是否允许重复扫描
    /// </summary>
    public bool IsRepeat { get; set; }
    
    /// <summary>
    /// 扩展参数
    /// </summary>
    public ExtensionObject Ext { get; set; }
}
