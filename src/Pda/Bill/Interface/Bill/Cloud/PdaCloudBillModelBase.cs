using Lanvirex.Application;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Service.Pda.Enum;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Pda.Erp;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

public class PdaCloudBillModelBase
{
    public virtual PdaBillModelConfig Config { get; set; }
    public virtual string Key { get; set; }
    public virtual void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo) => throw new NotImplementedException();
    public virtual DataTable CreateSubmitTable() => throw new NotImplementedException();
    public virtual void BillDataInitialization(PdaBillData billData) => throw new NotImplementedException();
    public virtual void BeforeScanBarcode(long tranId, BarBarcode barcode, PdaScanHead scanHead, List<PdaScanDetail> scanDetails, PdaBillStockInfo stockInfo, List<PdaBarcode> barcodeList) => throw new NotImplementedException();
    public virtual IPdaBillSchema BillSchema { get; set; }
    public virtual string RuleId { get; set; }
    public virtual BarOpType OpType { get; set; }
    protected virtual void WriteBarcodeLog(long tranId, Dictionary<string, List<PdaIncludeBarcode>> detailIncludeBarcodes, PdaSubmitMessage saveResult, Dictionary<string, PdaSummaryInfo> summaryDetails) => throw new NotImplementedException();
    public virtual void Initialization() => throw new NotImplementedException();
    protected virtual void BeforeSaveBill(long tranId, string sourceKey, string destKey, int rob, DataTable submitTable, Dictionary<string, PdaSummaryInfo> summaryDetails, SaveBillParam saveBillParam) => throw new NotImplementedException();
    public virtual void AfterSetSourceInfo(PdaBillData billData, DataTable headTable, DataTable detailTable) => throw new NotImplementedException();
    public virtual string Submit(long tranId, PdaBillData billData, bool isRepeat, ExtensionObject properties) => throw new NotImplementedException();
    public virtual void BeforeSetSourceInfo(PdaBillData billData, List<PdaSourceHead> headDics, List<PdaSourceDetail> detailDics) => throw new NotImplementedException();
    public virtual bool GetSourceMatching(List<PdaSourceHead> newHeads, List<PdaSourceHead> sourceHeads, BarBarcode barcode) => throw new NotImplementedException();
    public virtual List<PdaScanDetail> GetTotalShowDetails(List<PdaScanDetail> scanDetails) => throw new NotImplementedException();
    public virtual List<PdaSummaryOperationField> SummaryOperationFields { get; set; }
    public virtual bool IsFifo { get; set; }
    public virtual PdaFifoHintType FifoHintType { get; set; }
    protected virtual string HandleLookupKey(string lookupKey) => throw new NotImplementedException();
    public virtual void SetFieldModifyAction(long tranId, string fieldDataKey, string value) => throw new NotImplementedException();
    public virtual List<BarBarcode> ScanBarcodeString(long tranId, string barcodeStr, bool isRepeat) => throw new NotImplementedException();
    public virtual void RefreshShow(long tranId) => throw new NotImplementedException();
    protected virtual PdaSubmitMessage SaveBill(long tranId, string sourceKey, string destKey, int rob, DataTable submitTable, Dictionary<string, PdaSummaryInfo> summaryDetails) => throw new NotImplementedException();
    public virtual FirstStockType FirstStockType { get; set; }
    protected virtual void SetMakeSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaScanDetail detail) => throw new NotImplementedException();
    public virtual void SetScanHeadValue(long tranId, string fieldName, object value) => throw new NotImplementedException();
    public virtual object CustomSubmit(long tranId, string key, object? json) => throw new NotImplementedException();
    public virtual List<PdaLookupOutput> QueryLookupData(long tranId, string lookupKey, string lookupValue) => throw new NotImplementedException();
    public virtual bool SelectLookupData(long tranId, string lookupKey, string key, string lookupDataKey, QueryType queryType) => throw new NotImplementedException();
    public virtual PdaDetailShowInfo SetDetailValueShow(long tranId, Dictionary<string, List<PdaIncludeBarcode>> detailIncludeBarcodes, PdaScanDetail pdaScandDetail) => throw new NotImplementedException();
    protected virtual Dictionary<long, PdaBarcodeInfo> GetSubmitWriteBackBillInfo(long tranId, PdaSubmitMessage pdaSubmitMessage, Dictionary<string, PdaSummaryInfo> summaryDetails) => throw new NotImplementedException();
    public virtual List<PdaScanDetail> GetTotalShowDetails(long tranId, List<PdaScanDetail> scanDetails) => throw new NotImplementedException();
    public virtual PdaSubmitMessage CheckBill(long tranId, string destKey, string saveInterId) => throw new NotImplementedException();
    protected virtual PdaFindSourceInfo GetBarcodeFindSourceInfo(long tranId, BarBarcode barcode) => throw new NotImplementedException();
    protected virtual void HandleSaveBillParamLogExtra(long tranId, PdaSaveBillParamLog paramLog, DataTable submitTable) => throw new NotImplementedException();
    public virtual bool SetLookupValueAction(long tranId, DataTable table, string lookupKey, string lookupDataKey) => throw new NotImplementedException();
    public virtual void MatchingBarcode(long tranId, PdaBarcode inPutPdaBarcode, decimal? modifyQty) => throw new NotImplementedException();
    public PdaCloudBillModelBase(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) { }
    protected IServiceProvider _serviceProvider { get; set; }
    protected string _userManager { get; set; }
    public PdaCloudBillModelBase() { }
    protected object GetToCloudSerialNo(PdaSummaryInfo summaryInfo) => throw new NotImplementedException();
    protected object GetRelateBarcodeIds(PdaSummaryInfo summaryInfo) => throw new NotImplementedException();
    protected List<CloudOrg> GetUserCloudOrgs(object tranId) => throw new NotImplementedException();
    protected static string FormIdConst { get; set; }
    protected string PdaCacheService { get; set; }
    protected string ScanBarcodeOperations { get; set; }
    protected string PdaCloudPrdMo_PrdMORPTBillModelUserConfig { get; set; }
    protected string BarcodeStatusEnum { get; set; }
    protected bool ValidateSubmitRowBeforeAdd(DataRow newRow) => throw new NotImplementedException();
    protected object OnHandleSave(long tranId, DataTable submitDataTable, object arg3) => throw new NotImplementedException();
    protected bool IsAutoAudit { get; set; }
    protected object HandleAudit(long tranId, object operater) => throw new NotImplementedException();
    protected object SetUserConfig(PdaCloudPrdMo_PrdMORPTBillModelUserConfig arg1) => throw new NotImplementedException();
}
