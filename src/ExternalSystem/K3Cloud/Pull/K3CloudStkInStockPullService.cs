using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

public class K3CloudStkInStockPullService
{
    protected virtual Task<StkInStockEntry> GetExistLocalDetailObject(IList<StkInStockEntry> localDetailObjects, Dictionary<string, object> esBillRow) => throw new NotImplementedException();
    protected virtual string GetEsObjectBillNoField() => throw new NotImplementedException();
    protected virtual string GetLocalObjectBillNoField() => throw new NotImplementedException();
    protected virtual string GetQueryBillNoField(EsSyncPullSetting pullSetting) => throw new NotImplementedException();
    protected virtual List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting) => throw new NotImplementedException();
    protected virtual string GetBillTypeNumber(Dictionary<string, object> esBillRow) => throw new NotImplementedException();
    protected virtual List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting) => throw new NotImplementedException();
    protected virtual void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam) => throw new NotImplementedException();
    protected virtual Task OnLocalObjectMapped(StkInStock localObject, List<Dictionary<string, object>> esBillRows, bool isAdd) => throw new NotImplementedException();
    protected virtual Task OnLocalDetailObjectMapped(StkInStockEntry localDetailObject, Dictionary<string, object> esBillRow) => throw new NotImplementedException();
    public K3CloudStkInStockPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) { }
    protected void AddOrgQueryBillParam(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam, string arg3) => throw new NotImplementedException();
    protected string BdWarehouse { get; set; }
    protected string EsType { get; set; }
    protected string BdSupplier { get; set; }
    protected string BdMaterial { get; set; }
    protected string BdWhArea { get; set; }
    protected object GetOrCreateWhLoc(string arg1, object arg2) => throw new NotImplementedException();
    protected string BdUnit { get; set; }
    protected string BdOwner { get; set; }
}
