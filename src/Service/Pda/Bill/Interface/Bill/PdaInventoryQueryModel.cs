using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.InventoryQuery;
using Lanvirex.Application.Pda.Proxy.Dto;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class PdaInventoryQueryModel
{
    public virtual string Key { get; set; }
    public virtual IPdaSchema BillSchema { get; set; }
    public virtual void BillDataInitialization(IPdaData pdaData) => throw new NotImplementedException();
    protected virtual Task SourceSearch(long tranId, string valueKey) => throw new NotImplementedException();
    protected virtual PdaApiVanCell GetSourceRefreshShow(Dictionary<string, object> source) => throw new NotImplementedException();
    public virtual void RefreshShow(long tranId) => throw new NotImplementedException();
    public virtual Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext) => throw new NotImplementedException();
    public PdaInventoryQueryModel(IServiceProvider serviceProvider) { }
    protected string PdaErrorCode { get; set; }
    protected PdaInventoryQueryData GetPdaData(long tranId) => throw new NotImplementedException();
    protected PdaInventoryQueryShow GetPdaShow(long tranId) => throw new NotImplementedException();
    public IServiceProvider ServiceProvider { get; set; }
}
