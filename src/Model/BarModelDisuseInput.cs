/*
 * Request body naming, by Id, the barcodes to void.
 */
namespace Lanvirex.Application.Model;

/// <summary>
/// 条码模型作废条码的输入
/// </summary>
public class BarModelDisuseInput
{
    public List<long> BarcodeIds { get; set; } = new List<long>();
}
