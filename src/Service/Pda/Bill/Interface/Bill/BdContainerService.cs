using Lanvirex.Application;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class BdContainerService
{
    public Task BuildEmptyAsync(BdContainerBuildEmptyInput arg1) => throw new NotImplementedException();
    public Task BindBarcodeAsync(BdContainerBindBarcodeInput arg1) => throw new NotImplementedException();
}
