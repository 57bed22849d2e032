namespace Lanvirex.Application.Pda.Contract;

public class PdaBillStockInfo
{
    public string? StockId { get; set; }
    public string StockLocId { get; set; }
}
