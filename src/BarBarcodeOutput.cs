namespace Lanvirex.Application;

/// <summary>
/// 条码表输出参数
/// </summary>
public class BarBarcodeOutput : BarBarcode
{
    /// <summary>
    /// 条码
    /// </summary>
    public string PackageBarcode { get; set; }
}
