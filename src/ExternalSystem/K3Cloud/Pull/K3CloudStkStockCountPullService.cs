using Lanvirex.Core.Entity;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

public class K3CloudStkStockCountPullService
{
    protected virtual Task<StkStockCountEntry> GetExistLocalDetailObject(IList<StkStockCountEntry> localDetailObjects, Dictionary<string, object> esBillRow) => throw new NotImplementedException();
    protected virtual string GetEsObjectBillNoField() => throw new NotImplementedException();
    protected virtual string GetLocalObjectBillNoField() => throw new NotImplementedException();
    protected virtual string GetQueryBillNoField(EsSyncPullSetting pullSetting) => throw new NotImplementedException();
    protected virtual List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting) => throw new NotImplementedException();
    protected virtual string GetBillTypeNumber(Dictionary<string, object> esBillRow) => throw new NotImplementedException();
    protected virtual Task OnLocalObjectSaved(StkStockCount localObject, List<Dictionary<string, object>> esBillRows) => throw new NotImplementedException();
    public K3CloudStkStockCountPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) { }
}
