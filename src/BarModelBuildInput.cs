namespace Lanvirex.Application;

/// <summary>
/// 条码模型生成条码的输入：Barcodes 为条码列表的 JSON
/// </summary>
public class BarModelBuildInput
{
    public string Barcodes { get; set; }
}
