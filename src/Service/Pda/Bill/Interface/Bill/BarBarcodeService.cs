using Lanvirex.Application;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class BarBarcodeService
{
    public Task GetBarcodeAsync(string barcode) => throw new NotImplementedException();
    public object GetUserCloudOrgByUserId(object userId) => throw new NotImplementedException();
    public Task<long> BuildAsync(BarBarcodeBuildInput arg1) => throw new NotImplementedException();
    public object PageAsync(BarBarcodeInput arg1) => throw new NotImplementedException();
}
