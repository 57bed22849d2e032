/*
 * Pulls customers from K3Cloud into BdCustomer, matching K3Cloud FNumber to the local EsNumber and
 * naming FAPPROVEDATE as the query time field. BeforeEsQuery adds one extra filter to every query.
 * OnLocalObjectMapped sets the forbid flag after the base mapping has run.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 使用系统K3Cloud集成方式同步客户
/// </summary>
[Injection(Named = "K3Cloud:BdCustomer")]
public class K3CloudBdCustomerPullService : K3CloudBasePullService<BdCustomer, object>
{
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="scopeFactory"></param>
    /// <param name="serviceProvider"></param>
    public K3CloudBdCustomerPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <inheritdoc />
    protected override ILanvirexService<BdCustomer> GetEntityService()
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
        return new() { "FAPPROVEDATE" };
    }

    /// <inheritdoc />
    protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
    {
        base.BeforeEsQuery(pullSetting, queryBillParam);
        // Runs after the base has prepared the parameters, so this equality filter on FCUSTID with
        // the value "#FMasterId" is added alongside whatever filters the base set; Filters must
        // already be non-null.
        queryBillParam.Filters.Add(new("FCUSTID", QueryType.Equals, "#FMasterId"));
    }

    /// <inheritdoc />
    protected override async System.Threading.Tasks.Task OnLocalObjectMapped(BdCustomer localObject, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> esBillRows, bool isAdd)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        var row = esBillRows[0];
        // Only the first row is read, and only the exact status "B" sets IsForbid; a null or any
        // other status clears it.
        localObject.IsForbid = (row["FForbidStatus"]?.ToString() ?? "") == "B";
    }
}
