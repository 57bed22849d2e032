/*
 * Holds one ERP stock row for first-in-first-out checking. It has the same keys as a barcode, plus
 * the quantity and the batch and shelf-life flags.
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

/// <summary>
/// 先进先出检查的 ERP 库存
/// </summary>
public class PdaFifoInvInfo
{
    public string MaterialId { get; set; }
    public string BatchNo { get; set; }
    public string StockId { get; set; }
    public string StockLocId { get; set; }
    public DateTime? ProduceDate { get; set; }
    public decimal Qty { get; set; }
    public bool IsBatchManage { get; set; }
    public bool IsKfPeriod { get; set; }
}
