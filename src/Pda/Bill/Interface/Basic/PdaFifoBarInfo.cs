/*
 * Holds one barcode's material, batch, stock, location and optional production date for
 * first-in-first-out checking.
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

/// <summary>
/// 先进先出检查的条码信息
/// </summary>
public class PdaFifoBarInfo
{
    public string MaterialId { get; set; }
    public string BatchNo { get; set; }
    public string StockId { get; set; }
    public string StockLocId { get; set; }
    public DateTime? ProduceDate { get; set; }
}
