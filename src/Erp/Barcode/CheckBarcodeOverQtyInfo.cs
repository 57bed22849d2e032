/*
 * Carries one source bill entry's keys, bill number and entry sequence, together with its source
 * quantity and this run's quantity, so the two can be compared.
 */
namespace Lanvirex.Application.Erp.Barcode;

/// <summary>
/// 条码超量检测信息：一个源单分录本次制作的数量与源单数量
/// </summary>
public class CheckBarcodeOverQtyInfo
{
    public string SourceBillKey { get; set; }
    public string SourceBillId { get; set; }
    public string SourceBillEntryId { get; set; }
    public string SourceBillNo { get; set; }
    public string SourceBillEntrySeq { get; set; }
    /// <summary>
    /// 源单数量
    /// </summary>
    public decimal SourceQty { get; set; }
    /// <summary>
    /// 本次制作数量
    /// </summary>
    public decimal Qty { get; set; }
}
