using Lanvirex.Application.Pda.Proxy.Dto;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class PdaLocalBillBuildBarcodeBaseModel<T>
{
    public virtual string Key { get; set; }
    protected virtual object StkBaseBillService { get; set; }
    public virtual IPdaSchema BillSchema { get; set; }
    protected virtual List<string> AddFieldNames(long tranId, PdaBuildBarcodeSchema billSchema) => throw new NotImplementedException();
    protected virtual PdaApiVanCell GetSourceRefreshShow(Dictionary<string, object> source) => throw new NotImplementedException();
    protected virtual string FuncKey { get; set; }
    public PdaLocalBillBuildBarcodeBaseModel(IServiceProvider serviceProvider) { }
}
