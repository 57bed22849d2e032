/*
 * Request body naming, by Id, the barcodes whose print count is written back.
 */
namespace Lanvirex.Application.Model;

/// <summary>
/// 条码模型回写打印次数的输入
/// </summary>
public class BarModelUpdatePrintedQtyInput
{
    public List<long> BarcodeIds { get; set; } = new List<long>();
}
