using Lanvirex.Application;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class BarPackagePalleService
{
    public Task BuildEmptyAsync(BuildEmptyInput arg1) => throw new NotImplementedException();
    public Task<BarPackage> GetPackageByPackageBarcode(GetPackageByPackageBarcodeInput arg1) => throw new NotImplementedException();
    public Task QueryPackageBarcodeNotError(string barcode) => throw new NotImplementedException();
    public Task BindPalletAsync(BarPackageBindBarcodeInput arg1) => throw new NotImplementedException();
}
