using Lanvirex.Application;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

public class K3CloudBasePullService<T1, T2>
{
    protected virtual ILanvirexService<T1> GetEntityService() => throw new NotImplementedException();
    protected virtual Task<EsSyncPullResult> OnEsQuery(EsSyncPullSetting pullSetting, DateTime? queryBeginTime, DateTime? queryEndTime, IList<string> queryBillNos) => throw new NotImplementedException();
    protected virtual Task OnLocalObjectSaved(T1 localObject, List<Dictionary<string, object>> esBillRows) => throw new NotImplementedException();
    protected virtual Task AfterLocalObjectQuery(ISugarQueryable<T1> query, T1 localObject) => throw new NotImplementedException();
    protected virtual Task<T2> GetExistLocalDetailObject(IList<T2> localDetailObjects, Dictionary<string, object> esBillRow) => throw new NotImplementedException();
    protected virtual string GetEsObjectBillNoField() => throw new NotImplementedException();
    protected virtual string GetDetailFieldName(Type modelType) => throw new NotImplementedException();
    protected virtual string GetLocalObjectBillNoField() => throw new NotImplementedException();
    protected virtual Task OnLocalObjectDefaultValue(T1 localObject, Dictionary<string, object> esBillFirstRow) => throw new NotImplementedException();
    protected virtual Task OnLocalObjectMapped(T1 localObject, List<Dictionary<string, object>> esBillRows, bool isAdd) => throw new NotImplementedException();
    protected virtual string GetQueryBillNoField(EsSyncPullSetting pullSetting) => throw new NotImplementedException();
    protected virtual List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting) => throw new NotImplementedException();
    protected virtual Task OnLocalDetailObjectMapped(T2 localDetailObject, Dictionary<string, object> esBillRow) => throw new NotImplementedException();
    protected virtual Task OnLocalDetailObjectDefaultValue(T2 localDetailObject, T1 localObject) => throw new NotImplementedException();
    protected virtual List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting) => throw new NotImplementedException();
    protected virtual void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam) => throw new NotImplementedException();
    protected virtual void AfterEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam, List<Dictionary<string, T2>> result) => throw new NotImplementedException();
    protected virtual Task<IList<Dictionary<string, T2>>> OnEsQuery(DateTime? queryBeginTime, DateTime? queryEndTime, IList<string> queryBillNos) => throw new NotImplementedException();
    protected virtual Task OnLocalObjectMapped(T1 localObject, List<Dictionary<string, T2>> esBillRows) => throw new NotImplementedException();
    public K3CloudBasePullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) { }
    protected string BdWarehouse { get; set; }
    protected string EsType { get; set; }
    protected object GetStockFlexInfo(int stockId) => throw new NotImplementedException();
    protected object GetStockLocNumberName(object stockFlexInfo, object jsonObj) => throw new NotImplementedException();
    protected object CreateBdWhLoc(object jsonObj, T1 localObject, object item1, object item2) => throw new NotImplementedException();
    protected void AddOrgQueryBillParam(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam, string arg3) => throw new NotImplementedException();
    protected string BdMaterial { get; set; }
    protected string BdWhArea { get; set; }
    protected object GetOrCreateWhLoc(string arg1, object arg2) => throw new NotImplementedException();
    protected string BdUnit { get; set; }
    protected string BdOwner { get; set; }
    protected string BdSupplier { get; set; }
}
