namespace Lanvirex.Application.Pda.Contract;

public class PdaBarcodeShowInfo
{
    public string Properties { get; set; }
    public string DetailId { get; set; }
    public string BarcodeId { get; set; }
    public string Title { get; set; }
    public string SubTitle { get; set; }
    public string Value { get; set; }
    public string StockKey { get; set; }
    public string StockValue { get; set; }
    public string ScanQty { get; set; }
    public string Qty { get; set; }
}
