using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

public class K3CloudSysDictBasePullService
{
    protected virtual string GetEsObjectBillNoField() => throw new NotImplementedException();
    protected virtual string GetQueryBillNoField(EsSyncPullSetting pullSetting) => throw new NotImplementedException();
    protected virtual List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting) => throw new NotImplementedException();
    protected virtual (string dicCode, string dicName) GetDicCodeAndName() => throw new NotImplementedException();
    protected virtual void AfterEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam, List<Dictionary<string, dynamic>> result) => throw new NotImplementedException();
    public K3CloudSysDictBasePullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) { }
}
