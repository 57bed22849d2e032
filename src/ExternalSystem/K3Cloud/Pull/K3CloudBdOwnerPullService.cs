/*
 * Configures the generic K3 Cloud pull for BdOwner records through overrides that the base class
 * calls. The field-name overrides give the remote field and the local field on which rows are
 * paired with local records. The time-field override sets the query's time window, and
 * OnLocalObjectMapped runs after the base mapping to set extra values. Rows pair on the remote
 * FNumber against the local EsNumber. The time window covers both FCreateDate and FModifyDate.
 */
namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 金蝶云主业务组织同步拉取服务类
/// </summary>
[Injection(Named = "K3Cloud:BdOwner")]
public class K3CloudBdOwnerPullService : K3CloudBasePullService<BdOwner, object>
{
    /// <summary>
    /// 构造函数参数注入
    /// </summary>
    /// <param name="scopeFactory"></param>
    /// <param name="serviceProvider"></param>
    public K3CloudBdOwnerPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override ILanvirexService<BdOwner> GetEntityService()
    {
        return default;
    }

    protected override Task<object> GetExistLocalDetailObject(IList<object> localDetailObjects, Dictionary<string, object> esBillRow)
    {
        // Always returns a completed task holding null, whatever rows or detail objects are passed
        // in.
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
        return new List<string> { "FCreateDate", "FModifyDate" };
    }

    /// <inheritdoc/>
    protected override async Task OnLocalObjectMapped(BdOwner localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        // The base mapping runs before the forbid flag is set, so the flag assignment below is the
        // last write to IsForbid.
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);

        // 金蝶单据数据
        var esBillRow = esBillRows[0];

        // 禁用状态
        localObject.IsForbid = (esBillRow["FForbidStatus"]?.ToString() ?? "") == "B";
    }
}
