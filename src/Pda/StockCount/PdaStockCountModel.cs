using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.StockCount.Data;
using System.Data;

namespace Lanvirex.Application.Pda.StockCount;

public class PdaStockCountModel
{
    public virtual string ErpKey { get; set; }
    public virtual List<PdaLookupOutput> QueryLookupData(long tranId, string lookupKey, string lookupValue) => throw new NotImplementedException();
    public virtual bool SelectLookupData(long tranId, string key, string lookupKey, string valueKey, string lookupDataKey, QueryType queryType) => throw new NotImplementedException();
    public virtual List<string> SummaryBillFields { get; set; }
    public virtual List<string> SummaryOperationFields { get; set; }
    protected virtual Dictionary<long, PdaBarcodeInfo> GetSubmitWriteBackBillInfo(long tranId, PdaSubmitMessage pdaSubmitMessage, Dictionary<string, PdaSummaryInfo> summaryDetails) => throw new NotImplementedException();
    public virtual PdaSubmitMessage SaveBill(long tranId, string billLinkSourceKey, string billLinkDestKey, int billLinkRob, DataTable submitTable) => throw new NotImplementedException();
    public virtual PdaSubmitMessage ResetBill(string billId) => throw new NotImplementedException();
    public virtual string Key { get; set; }
    public virtual void SetSubmitRowValue(PdaStockCountData stockCountData, DataRow newRow, PdaStockCountScanHead headData, PdaSummaryInfo summaryInfo) => throw new NotImplementedException();
    public virtual DataTable CreateSubmitTable() => throw new NotImplementedException();
    protected virtual bool GetIsCalcBarcodeFieldEmpty(string summaryBillField, object value) => throw new NotImplementedException();
    protected IServiceProvider _serviceProvider { get; set; }
    protected string BillSchema { get; set; }
    protected string OperateType { get; set; }
    public PdaStockCountModel(IServiceProvider serviceProvider) { }
}
