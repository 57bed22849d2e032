using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class BdBarcodeService
{
    public Task GetBarcodeAsync(string barcode) => throw new NotImplementedException();
    public Task DisuseWithoutCheckStatus(BdBarcodeDisuseInput arg1) => throw new NotImplementedException();
    public Task BuildAsync(BdBarcodeBuildInput arg1) => throw new NotImplementedException();
}
