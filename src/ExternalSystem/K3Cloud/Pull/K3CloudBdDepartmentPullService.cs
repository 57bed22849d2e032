/*
 * Pulls departments from K3Cloud into BdDepartment, matching rows by K3Cloud FID against the local
 * EsId while queries use FNumber as the bill number field. AfterEsQuery rewrites each returned
 * FNumber to the number joined with the use organization's number and keeps the original under
 * "_FNumber". OnLocalObjectMapped later restores that original into EsNumber. The two overrides
 * must stay paired, since mapping reads the "_FNumber" key that only AfterEsQuery adds.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 使用系统K3Cloud集成方式同步部门
/// </summary>
[Injection(Named = "K3Cloud:BdDepartment")]
public class K3CloudBdDepartmentPullService : K3CloudBasePullService<BdDepartment, object>
{
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="scopeFactory"></param>
    /// <param name="serviceProvider"></param>
    public K3CloudBdDepartmentPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <inheritdoc />
    protected override ILanvirexService<BdDepartment> GetEntityService()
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
        return "FID";
    }

    /// <inheritdoc />
    protected override string GetLocalObjectBillNoField()
    {
        return "EsId";
    }

    /// <inheritdoc />
    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
    {
        return "FNumber";
    }

    /// <inheritdoc />
    protected override System.Collections.Generic.List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        return new() { "FAuditDate" };
    }

    /// <inheritdoc />
    protected override void AfterEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> result)
    {
        base.AfterEsQuery(pullSetting, queryBillParam, result);
        foreach (var item in result)
        {
            //金蝶登录租户又强制配置了部门编码=部门编号+所属组织编码，而引用参数配置可能不是此规则
            item["_FNumber"] = item["FNumber"];
            // For FNumber "D01" and FUseOrgIdNumber "100" this gives "D01-100"; a row without the
            // FUseOrgIdNumber key throws, as the dictionary indexer does on missing keys.
            item["FNumber"] = $"{item["FNumber"]}-{item["FUseOrgIdNumber"]}";
        }
    }

    /// <inheritdoc />
    protected override async System.Threading.Tasks.Task OnLocalObjectMapped(BdDepartment localObject, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> esBillRows, bool isAdd)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        var row = esBillRows[0];
        // Only status "B" marks the department forbidden; null or any other status clears it.
        localObject.IsForbid = (row["FForbidStatus"]?.ToString() ?? "") == "B";
        // EsNumber gets the unsuffixed number, e.g. "D01" rather than "D01-100"; a null original
        // becomes an empty string.
        localObject.EsNumber = (row["_FNumber"]?.ToString() ?? "");
    }
}
