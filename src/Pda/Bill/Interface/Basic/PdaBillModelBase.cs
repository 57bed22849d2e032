using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Pda.Erp;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

public class PdaBillModelBase
{
    public virtual void Initialization() => throw new NotImplementedException();
    protected virtual PdaSubmitMessage SaveBill(long tranId, string sourceKey, string destKey, int rob, DataTable submitTable, Dictionary<string, PdaSummaryInfo> summaryDetails) => throw new NotImplementedException();
    public virtual PdaSubmitMessage CheckBill(long tranId, string destKey, string saveInterId) => throw new NotImplementedException();
    protected virtual bool ValidateSubmitRowBeforeAdd(DataRow submitRow) => throw new NotImplementedException();
    protected virtual Dictionary<long, PdaBarcodeInfo> GetSubmitWriteBackBillInfo(long tranId, PdaSubmitMessage pdaSubmitMessage, Dictionary<string, PdaSummaryInfo> summaryDetails) => throw new NotImplementedException();
    protected virtual PdaFindSourceInfo GetBarcodeFindSourceInfo(long tranId, BarBarcode barcode) => throw new NotImplementedException();
    protected virtual void HandleSaveBillParamLogExtra(long tranId, PdaSaveBillParamLog paramLog, DataTable submitTable) => throw new NotImplementedException();
    public virtual List<PdaFifoInvInfo> FifoCheckErp(long tranId, List<PdaFifoBarInfo> fifoInvInfos) => throw new NotImplementedException();
    public virtual PdaBillModelConfig Config { get; set; }
    public virtual string Key { get; set; }
    public virtual void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo) => throw new NotImplementedException();
    public virtual DataTable CreateSubmitTable() => throw new NotImplementedException();
    public virtual void BillDataInitialization(PdaBillData billData) => throw new NotImplementedException();
    public virtual void AfterSetSourceInfo(PdaBillData billData, DataTable headTable, DataTable detailTable) => throw new NotImplementedException();
    protected virtual string HandleLookupKey(string lookupKey) => throw new NotImplementedException();
    protected IServiceProvider _serviceProvider { get; set; }
    public PdaBillModelBase(IServiceProvider serviceProvider) { }
    protected string _userManager { get; set; }
    protected string PdaCacheService { get; set; }
    protected void SetScanHeadValue(object tranId, string arg2, DateTime date) => throw new NotImplementedException();
    public void BeforeScanBarcode(long tranId, BarBarcode barcode, PdaScanHead scanHead, List<PdaScanDetail> scanDetails, PdaBillStockInfo stockInfo, List<object> barcodeList) => throw new NotImplementedException();
}
