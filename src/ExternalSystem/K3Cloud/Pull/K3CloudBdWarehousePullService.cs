/*
 * Configures the generic K3 Cloud pull for BdWarehouse records. The base class pairs remote
 * FNumber with local EsNumber and uses FAUDITDATE as the query's time field. OnLocalObjectMapped
 * adds one step after the base mapping and sets IsForbid from FForbidStatus. Both checks in that
 * step read only the first row.
 */
namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 金蝶云仓库同步拉取服务类
/// </summary>
[Injection(Named = "K3Cloud:BdWarehouse")]
public class K3CloudBdWarehousePullService : K3CloudBasePullService<BdWarehouse, object>
{
    /// <summary>
    /// 构造函数参数注入
    /// </summary>
    /// <param name="scopeFactory"></param>
    /// <param name="serviceProvider"></param>
    public K3CloudBdWarehousePullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override ILanvirexService<BdWarehouse> GetEntityService()
    {
        return default;
    }

    protected override Task<object> GetExistLocalDetailObject(IList<object> localDetailObjects, Dictionary<string, object> esBillRow)
    {
        return Task.FromResult<object>(default);
    }

    protected override string GetEsObjectBillNoField()
    {
        return "FNumber";
    }

    protected override string GetLocalObjectBillNoField()
    {
        return "EsNumber";
    }

    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
    {
        return "FNumber";
    }

    protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        return new List<string> { "FAUDITDATE" };
    }

    /// <inheritdoc/>
    protected override async Task OnLocalObjectMapped(BdWarehouse localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        // A missing FForbidStatus key in the row dictionary throws KeyNotFoundException, while a
        // null value just leaves IsForbid false.
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);

        // 金蝶单据数据
        var esBillRow = esBillRows[0];

        // 禁用状态
        localObject.IsForbid = (esBillRow["FForbidStatus"]?.ToString() ?? "") == "B";
    }
}
