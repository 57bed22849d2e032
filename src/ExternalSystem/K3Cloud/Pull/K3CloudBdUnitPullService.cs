/*
 * Configures the generic K3 Cloud pull for BdUnit records. The base class pairs each remote row
 * with a local record by remote FNumber against local EsNumber, and limits the query window by
 * FApproveDate. OnLocalObjectMapped runs after the base mapping and sets IsForbid to true only
 * when FForbidStatus reads "B".
 */
namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 金蝶云计量单位同步拉取服务类
/// </summary>
[Injection(Named = "K3Cloud:BdUnit")]
public class K3CloudBdUnitPullService : K3CloudBasePullService<BdUnit, object>
{
    /// <summary>
    /// 构造函数参数注入
    /// </summary>
    /// <param name="scopeFactory"></param>
    /// <param name="serviceProvider"></param>
    public K3CloudBdUnitPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override ILanvirexService<BdUnit> GetEntityService()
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
        return new List<string> { "FApproveDate" };
    }

    /// <inheritdoc/>
    protected override async Task OnLocalObjectMapped(BdUnit localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        // The null-coalescing on FForbidStatus below turns a null value into "", which compares
        // unequal to "B" and leaves the unit enabled.
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);

        // 金蝶单据数据
        var esBillRow = esBillRows[0];

        // 禁用状态
        localObject.IsForbid = (esBillRow["FForbidStatus"]?.ToString() ?? "") == "B";
    }
}
