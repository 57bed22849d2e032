/*
 * Carries the barcodes to save and the flag that caps their quantity at the source bill's makeable
 * quantity.
 */
namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 条码生成输入：要保存的条码；严格控制时数量不能超过来源单据的可生成数量
/// </summary>
public class BdBarcodeBuildInput
{
    public List<BdBarcode> Barcodes { get; set; } = new List<BdBarcode>();
    public bool IsStrictControlMadeQty { get; set; }
}
