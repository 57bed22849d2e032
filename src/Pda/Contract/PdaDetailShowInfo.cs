namespace Lanvirex.Application.Pda.Contract;

public class PdaDetailShowInfo
{
    public string DetailId { get; set; }
    public int Title { get; set; }
    public string SubTitle { get; set; }
    public decimal ScanQty { get; set; }
    public decimal Qty { get; set; }
    public bool IsNew { get; set; }
    public string IncludeBarcodes { get; set; }
    public string Properties { get; set; }
}
