using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

namespace Lanvirex.Application.Pda.Contract;

public class PdaModelBillBase<T1, T2>
{
    public virtual string Key { get; set; }
    public virtual IPdaSchema BillSchema { get; set; }
    public virtual void Initialization() => throw new NotImplementedException();
    public virtual void RefreshShow(long tranId) => throw new NotImplementedException();
    public virtual void BillDataInitialization(IPdaData pdaData) => throw new NotImplementedException();
    public virtual Task ScanBarcode(long tranId, string barcode, bool isRepeat) => throw new NotImplementedException();
    public virtual Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue) => throw new NotImplementedException();
    public virtual Task SelectLookupData(long tranId, string lookupKey, string valueKey) => throw new NotImplementedException();
    public virtual Task SelectFieldData(long tranId, string fieldKey, string fieldValue) => throw new NotImplementedException();
    public virtual Task DeleteData(long tranId, string dataKey, string valueKey) => throw new NotImplementedException();
    public virtual Task Submit(long tranId, string submitKey, object submitData, bool isRepeat) => throw new NotImplementedException();
    public virtual Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat) => throw new NotImplementedException();
    public virtual Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext) => throw new NotImplementedException();
    public virtual Type DataType { get; set; }
    public virtual void BillDataInitialization(IPdaData pdaData, bool isNotReset) => throw new NotImplementedException();
    public virtual Task ScanBarcode(long tranId, string barcode) => throw new NotImplementedException();
    public PdaModelBillBase(IServiceProvider serviceProvider) { }
    protected T2 GetPdaData(long tranId) => throw new NotImplementedException();
    protected T1 GetPdaShow(long tranId) => throw new NotImplementedException();
    protected string ProjPdaModifyBarcodeModelUserConfig { get; set; }
    protected Task SetUserConfig(object userConfig) => throw new NotImplementedException();
    public PdaModelBillBase() { }
    protected string ObjectExtension { get; set; }
    protected string PdaPackageExModelUserConfig { get; set; }
    protected string PdaPalletExModelUserConfig { get; set; }
    protected string PdaPackageAlnedorModelUserConfig { get; set; }
    protected string PackageType { get; set; }
    protected string PdaSplitBdBarcodeModelUserConfig { get; set; }
    protected string PdaSplitBarcodeModelUserConfig { get; set; }
    protected string PdaBdContainerExModelUserConfig { get; set; }
    protected long CurUserId { get; set; }
    protected string CurUserName { get; set; }
    protected string DbLockType { get; set; }
    protected string BillDocumentStatusEnum { get; set; }
    protected string PdaColorBoxCheckModelUserConfig { get; set; }
    protected string BillBaseStatusEnum { get; set; }
    public object GetUserConfig<TResult>() => throw new NotImplementedException();
    protected string ProjAlnedorCustPackageViewConfig { get; set; }
    protected string EnumBarcodeStatus { get; set; }
    protected Task SelectLookupDataBillNo(long tranId, object arg2) => throw new NotImplementedException();
    protected string UnifyContext { get; set; }
    protected string BarOpType { get; set; }
    protected string OperStatus { get; set; }
}
