/*
 * Pulls material groups from K3Cloud into BdMaterialGroup, matching K3Cloud FNumber to the local
 * EsNumber. It gives the base no query time fields and, after the base mapping, always marks the
 * group enabled.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 使用系统K3Cloud集成方式同步物料分组
/// </summary>
[Injection(Named = "K3Cloud:BdMaterialGroup")]
public class K3CloudBdMaterialGroupPullService : K3CloudBasePullService<BdMaterialGroup, object>
{
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="scopeFactory"></param>
    /// <param name="serviceProvider"></param>
    public K3CloudBdMaterialGroupPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <inheritdoc />
    protected override ILanvirexService<BdMaterialGroup> GetEntityService()
    {
        return null!;
    }

    /// <inheritdoc />
    protected override System.Threading.Tasks.Task<object> GetExistLocalDetailObject(System.Collections.Generic.IList<object> localDetailObjects, System.Collections.Generic.Dictionary<string, object> esBillRow)
    {
        return System.Threading.Tasks.Task.FromResult<object>(null);
    }

    /// <inheritdoc />
    protected override string GetEsObjectBillNoField()
    {
        return "FNumber";
    }

    /// <inheritdoc />
    protected override string GetLocalObjectBillNoField()
    {
        return "EsNumber";
    }

    /// <inheritdoc />
    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
    {
        return "FNumber";
    }

    /// <inheritdoc />
    protected override System.Collections.Generic.List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        // An empty list is returned, so no time field names are handed to the base pull flow.
        return new();
    }

    /// <inheritdoc />
    protected override async System.Threading.Tasks.Task OnLocalObjectMapped(BdMaterialGroup localObject, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> esBillRows, bool isAdd)
    {
        // The base mapping runs first, so the assignment below overrides any IsForbid value set
        // there.
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        var row = esBillRows[0];
        // The K3Cloud status is not read: every mapped group gets IsForbid false, whatever its
        // source row says.
        localObject.IsForbid = false;
    }
}
