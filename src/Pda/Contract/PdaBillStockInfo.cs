/*
 * Ids, numbers and names of the warehouse and warehouse location chosen for the bill, all kept as
 * text.
 */
namespace Lanvirex.Application.Pda.Contract;

/// <summary>当前选择的仓库仓位</summary>
public class PdaBillStockInfo
{
    public string StockId { get; set; }
    public string StockNumber { get; set; }
    public string StockName { get; set; }
    public string StockLocId { get; set; }
    public string StockLocNumber { get; set; }
    public string StockLocName { get; set; }
}
