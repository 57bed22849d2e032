using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.LocalBill.Link;

/// <summary>
/// LocalBillLink条码字段匹配
/// </summary>
public class LocalBillLinkBarcodeMapping
{
    /// <summary>
    /// 扫描条码字段名称
    /// </summary>
    public string ScanBarcodeName { get; set; }

    /// <summary>
    /// 保存到单据的字段名
    /// </summary>
    public string SaveBarcodeName { get; set; }
    
    /// <summary>
    /// 为空时赋值默认值
    /// </summary>
    public object DefaultValue { get; set; }
}
