using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Lanvirex.Application;

public class K3CloudClient
{
    public Task QueryBillData(QueryBillParam arg1) => throw new NotImplementedException();
    public K3CloudClient(object documentStatus, object isIdAsString) { }
    public Task QueryBillByBillNo(QueryBillParam arg1) => throw new NotImplementedException();
    public void PreloadedMaterialInfoForUnitConvert(List<object> arg1) => throw new NotImplementedException();
    public static int CalcExpPeriod(int arg1, string arg2) => throw new NotImplementedException();
    public DataTable GetStockStockLocTable() => throw new NotImplementedException();
    public IEnumerable<object> GetStockLocFlexFieldKeys() => throw new NotImplementedException();
    public object GetStockLocInfo(long stockLocRecordId) => throw new NotImplementedException();
    public object GetStockFlexInfo(long flexGroupId) => throw new NotImplementedException();
    public IEnumerable<object> GetAuxPropFlexFieldKeys() => throw new NotImplementedException();
    public static string AuxPropFlexInfo { get; set; }
    public decimal DoUnitConvert(long seq, long fromUnitId, long toUnitIdStock, decimal baseQty) => throw new NotImplementedException();
    public K3CloudClient(LoginInfo arg1, ILogger<K3CloudInterface> logger) { }
    public Action<object, ApiCalledEventArgs> ApiCalled { get; set; }
    public string DbType { get; set; }
    public string BuildFilterStr(List<QueryFilter> cloned, object dbType) => throw new NotImplementedException();
    public Func<object, int, object> BuildOrderStr { get; set; }
    public IEnumerable<object> GetAllAuxPropInfoTable() => throw new NotImplementedException();
    public object GetAuxPropInfo(long auxPropId) => throw new NotImplementedException();
    public string WebApiClient { get; set; }
    public Task<int> QueryBillDataTotalCount(QueryBillParam param) => throw new NotImplementedException();
    public object DeleteBill(string formId, string targetBillNo, bool arg3) => throw new NotImplementedException();
    public string AccountNumber { get; set; }
    public Task<SaveBillResult> SaveBill(SaveBillParam arg1) => throw new NotImplementedException();
    public object SubmitAndAudit(string arg1, List<long> interIds, long tranId) => throw new NotImplementedException();
}
