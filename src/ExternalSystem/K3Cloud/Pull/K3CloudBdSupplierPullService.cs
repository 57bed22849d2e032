/*
 * Configures the generic K3 Cloud pull for BdSupplier records. The base class calls the field-name
 * overrides to pair remote FNumber with local EsNumber, and uses FAuditDate as the only time
 * field. BeforeEsQuery adds one more filter to every query the base builds. OnLocalObjectMapped
 * runs after the base mapping and derives IsForbid from the row's forbid status.
 */
namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 金蝶云供应商同步拉取服务类
/// </summary>
[Injection(Named = "K3Cloud:BdSupplier")]
public class K3CloudBdSupplierPullService : K3CloudBasePullService<BdSupplier, object>
{
    /// <summary>
    /// 构造函数参数注入
    /// </summary>
    /// <param name="scopeFactory"></param>
    /// <param name="serviceProvider"></param>
    public K3CloudBdSupplierPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override ILanvirexService<BdSupplier> GetEntityService()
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
        // A single time field, so the query window is judged only by audit time.
        return new List<string> { "FAuditDate" };
    }

    /// <inheritdoc/>
    protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
    {
        // The base setup runs first and the extra FSupplierId filter is then appended to
        // queryBillParam.Filters, so it extends whatever filters the base placed there rather than
        // replacing them. The value "#FMasterId" and the empty fourth argument are passed as they
        // stand.
        base.BeforeEsQuery(pullSetting, queryBillParam);

        // 增加过滤条件 供应商内码等于主数据内码
        queryBillParam.Filters.Add(new QueryFilter("FSupplierId", QueryType.Equals, "#FMasterId", ""));
    }

    /// <inheritdoc/>
    protected override async Task OnLocalObjectMapped(BdSupplier localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        // Only esBillRows[0] is read after this call, so an empty list throws
        // ArgumentOutOfRangeException.
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);

        // 金蝶单据数据
        var esBillRow = esBillRows[0];

        // 禁用状态
        localObject.IsForbid = (esBillRow["FForbidStatus"]?.ToString() ?? "") == "B";
    }
}
