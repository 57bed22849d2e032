using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

public class BarPackageService
{
    public Task GetPackageByPackageBarcode(GetPackageByPackageBarcodeInput arg1) => throw new NotImplementedException();
    public Task CreateNewParentPackageIds(int arg1) => throw new NotImplementedException();
    public string Rep { get; set; }
    public Task GetAsync(IdInput arg1) => throw new NotImplementedException();
    public Task BindPackageAndBarcodeAsync(BarPackageBindBarcodeInput arg1) => throw new NotImplementedException();
    public Task BindBarcodeAsync(BarPackageBindBarcodeInput arg1) => throw new NotImplementedException();
    public Task ZfBuildAsync(ZfBarPackageBuildInput arg1) => throw new NotImplementedException();
    public Task BuildEmptyAsync(BuildEmptyInput arg1) => throw new NotImplementedException();
    public Task AlnedorBuildPackageEmpty(BuildPackageEmptyInput arg1) => throw new NotImplementedException();
    public Task QueryPackageBarcodeNotError(string barcode) => throw new NotImplementedException();
    public Task QueryPackageBarcode(string packageBarcode) => throw new NotImplementedException();
}
