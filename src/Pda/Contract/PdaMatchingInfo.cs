/*
 * Result of matching a barcode to bill details: the stock it takes, each matched detail with its
 * quantity, whether everything fits, and a message.
 */
namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 条码与单据明细的匹配结果(不改变单据)
/// </summary>
public class PdaMatchingInfo
{
    /// <summary>条码将取的仓库</summary>
    public PdaBillStockInfo StockInfo { get; set; } = new();

    /// <summary>匹配的明细和可分到的数量</summary>
    public List<(PdaScanDetail Detail, decimal Qty)> Infos { get; set; } = new();

    /// <summary>条码数量能全部分配</summary>
    public bool Usable { get; set; }

    public string Msg { get; set; }
}
