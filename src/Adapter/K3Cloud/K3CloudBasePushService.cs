using Admin.NET.Core;
using Lanvirex.Application;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application.Adapter.K3Cloud;

public class K3CloudBasePushService<T>
{
    protected virtual BasePushHandle<T> GetPushQuery() => throw new NotImplementedException();
    protected virtual string RuleId { get; set; }
    protected virtual string SourceFormId { get; set; }
    protected virtual bool IsSumQtyToBeforePush { get; set; }
    protected virtual Task AfterSetPushObject(EsSyncPushSetting pushSetting, T localObject, Dictionary<string, object> pushObject) => throw new NotImplementedException();
    protected virtual void BeforeCloudSaveBill(EsSyncPushSetting pushSetting, List<Dictionary<string, object>> pushObjects, SysUser createUser, SaveBillParam saveParam, K3CloudClient client) => throw new NotImplementedException();
    protected virtual bool IsAutoAudit { get; set; }
    protected virtual Task BeforeSaveEsObject(EsSyncPushSetting pushSetting, List<T> localObjects, List<Dictionary<string, object>> pushObjects) => throw new NotImplementedException();
    protected virtual bool IsAutoAuditToSubmit { get; set; }
    protected string ExternalSystemCode { get; set; }
    public K3CloudBasePushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) { }
    public K3CloudBasePushService() { }
    public string Rep { get; set; }
    public IServiceProvider ServiceProvider { get; set; }
}
