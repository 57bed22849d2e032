namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class BdBarcodeDisuseInput
{
    public List<long> BarcodeIds { get; set; }
}
