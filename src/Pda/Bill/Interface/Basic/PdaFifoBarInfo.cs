namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

public class PdaFifoBarInfo
{
    public long MaterialId { get; set; }
    public string BatchNo { get; set; }
    public long StockId { get; set; }
    public long StockLocId { get; set; }
}
