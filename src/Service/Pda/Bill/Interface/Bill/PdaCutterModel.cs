using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Prd;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class PdaCutterModel
{
    public virtual IPdaSchema BillSchema { get; set; }
    public virtual string Key { get; set; }
    protected virtual string SetTitle() => throw new NotImplementedException();
    public virtual Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext) => throw new NotImplementedException();
    public virtual Task Submit(long tranId, string submitKey, object submitData, bool isRepeat) => throw new NotImplementedException();
    public PdaCutterModel(IServiceProvider serviceProvider) { }
    protected PdaCutterData GetPdaData(long tranId) => throw new NotImplementedException();
    protected void RefreshShow(long tranId) => throw new NotImplementedException();
}
