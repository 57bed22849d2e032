using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application;

public class BarModelService
{
    public virtual Task<long> Build(string modelKey, BarModelBuildInput input) => throw new NotImplementedException();
    protected virtual void NewBarcodeMapping(string modelKey, Dictionary<string, object> billRow, BarBarcode barcode) => throw new NotImplementedException();
    protected virtual void BeforeBarcodePage(string modelKey, BarModelBarcodePageInput input, ISugarQueryable<object> query) => throw new NotImplementedException();
    public BarModelService(IServiceProvider serviceProvider) { }
}
