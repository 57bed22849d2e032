using Admin.NET.Core;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda;

public class PdaLocalBillModelBillBase<T1, T2>
{
    public virtual Task Submit(long tranId, string submitKey, object submitData, bool isRepeat) => throw new NotImplementedException();
    protected virtual Task<dynamic> LookupBdQuery(PdaLocalBillPageInput input) => throw new NotImplementedException();
    public virtual Task DeleteData(long tranId, string dataKey, string valueKey) => throw new NotImplementedException();
    public virtual Task<object> LocalBillSelectFieldData(PdaLocalBillSelectDataInput input) => throw new NotImplementedException();
    public virtual Task<object> LocalBillLookUp(PdaLocalBillLookSelectInput input) => throw new NotImplementedException();
    public virtual void Initialization() => throw new NotImplementedException();
    public virtual void ScanBarcode(long tranId, BdBarcode barcode, decimal? modifyQty, Dictionary<string, object> properties, List<PdaLocalBillScanDetail> scanDetails) => throw new NotImplementedException();
    public virtual List<PdaLocalBillScanDetail> GetTotalShowDetails(long tranId, List<PdaLocalBillScanDetail> scanDetails) => throw new NotImplementedException();
    public virtual void RefreshShow(long tranId) => throw new NotImplementedException();
    public virtual string Key { get; set; }
    public virtual PdaLocalBillModelConfig Config { get; set; }
    public virtual void BillDataInitialization(IPdaData pdaData) => throw new NotImplementedException();
    public virtual Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input) => throw new NotImplementedException();
    public virtual Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input) => throw new NotImplementedException();
    public virtual Task<object> GetBill(PdaLocalBillLookSelectInput input, bool isException) => throw new NotImplementedException();
    protected virtual void BeforeLookupBdQuery(long tranId, PdaLocalBillPageInput input) => throw new NotImplementedException();
    protected virtual Task<PdaSubmitMessage> HandleSubmit(long tranId, ILocalBillLinkParam linkParam, StkInStock submitObj, Dictionary<string, PdaLocalBillSummaryInfo> summaryDetails) => throw new NotImplementedException();
    public virtual Task<object> LocalBillLookupSelect(PdaLocalBillLookSelectInput input) => throw new NotImplementedException();
    public virtual Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext) => throw new NotImplementedException();
    protected virtual List<PdaLocalBillSourceDetail> VerifyScanDetails(long tranId, List<PdaLocalBillSourceDetail> scanDetails, bool isException) => throw new NotImplementedException();
    public virtual Task ScanBarcode(long tranId, string barcode, bool isRepeat) => throw new NotImplementedException();
    protected virtual Task<object> GetBillEntries(PdaLocalBillLookSelectInput input, object entries) => throw new NotImplementedException();
    protected T2 GetPdaData(object tranId) => throw new NotImplementedException();
    protected object GetPdaShow(long tranId) => throw new NotImplementedException();
    public string SourceRep { get; set; }
    protected bool IsEmptyValue(object arg1) => throw new NotImplementedException();
    protected string Config_StkTransfer_ZJDBD { get; set; }
    protected long CurUserId { get; set; }
    protected string CurUserName { get; set; }
    protected string BillStatusEnum { get; set; }
    protected ILocalBillLinkParam GetLinkParam(long tranId) => throw new NotImplementedException();
    protected string BillDocumentStatusEnum { get; set; }
    protected string StkTaskStatusEnum { get; set; }
    protected string BillDocumentStatus { get; set; }
    protected string SortOrder { get; set; }
    protected string DocumentStatusEnum { get; set; }
    protected string WMSTaskStatusEnum { get; set; }
    protected string BdWhAreaLocModel { get; set; }
    public string Repository { get; set; }
    protected int ScanQtyKey { get; set; }
    protected Task GetBillList(object userId, Func<object, object> arg2, object arg3, Func<object, bool> arg4, Func<object, bool> arg5) => throw new NotImplementedException();
    protected string BarOpType { get; set; }
    protected object GetBillInfo(PdaLocalBillLookSelectInput arg1, bool arg2) => throw new NotImplementedException();
    protected List<object> DocumentStatusList { get; set; }
    protected List<object> ClosedStatusList { get; set; }
    protected object SetDetailValueShow(long tranId, object detailIncludeBarcodes, object sd) => throw new NotImplementedException();
    protected object GetLocalBillValue(object linkParam, object localBillFiledName, object bill, object list, int i) => throw new NotImplementedException();
    protected object GetLocalBillCalcQty(object linkParam, object calcBarcode, object bill, object list, int i) => throw new NotImplementedException();
    protected Task SetUserConfig(PdaBillDataUserConfig userConfig) => throw new NotImplementedException();
    protected string Db { get; set; }
    protected string SplitRuleEnums { get; set; }
    protected Task GetSrcBillType(long tranId) => throw new NotImplementedException();
    protected void SetObjectValue(object submitObj, object mapValue, object localBillFiledName) => throw new NotImplementedException();
    protected void VerifyConfigParameter(long tranId, object submitObj) => throw new NotImplementedException();
    protected Task OnVerifySubmit(long tranId, object submitObj) => throw new NotImplementedException();
    protected string BillSaveMode { get; set; }
    protected string ErpErrorCode { get; set; }
    protected Task OnHandleSubmit(long tranId, object submitObj, PdaSubmitMessage result) => throw new NotImplementedException();
    public IServiceProvider ServiceProvider { get; set; }
    protected object GetExtensionObj(PdaLocalBillCalcBarcode calcBarcode, object fieldname) => throw new NotImplementedException();
    protected object GetFormatTypeValue(object item, object val) => throw new NotImplementedException();
}
