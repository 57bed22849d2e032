/*
 * Input that lists barcode ids to void or to count as printed.
 */
namespace Lanvirex.Application;

/// <summary>
/// 条码作废输入
/// </summary>
public class BdBarcodeDisuseInput
{
    public List<long> BarcodeIds { get; set; } = new List<long>();
}
