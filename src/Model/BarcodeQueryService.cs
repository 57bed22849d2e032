/*
 * A read-only model service, registered under its class name, that lists barcodes across all
 * models. It overrides the build, barcode-mapping and bill-paging hooks to throw
 * NotSupportedException. It clears the per-model barcode condition so the query covers all models.
 * Before barcode paging runs, it keeps the base hook's filters and, when configuration turns it
 * on, restricts rows to the caller's organization numbers.
 */
using Lanvirex.Application.ErrorCodes.Erp;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Furion.DependencyInjection;
using SqlSugar;

namespace Lanvirex.Application.Model;

/// <summary>
/// 条码查询单据（只读统计视图） 服务<br />
/// <br />
/// 作用：<br />
/// 框架会将该类实例化为服务并注册到依赖注入容器，从而可以在Api中，或者通过 App.GetService 之类的形式使用它的功能。<br />
/// <br />
/// 说明：<br />
/// 生命周期默认是 Scoped（一次请求相同，不同请求不同实例）<br />
/// 建单、生成条码与单据查询均抛出 NotSupportedException。
/// </summary>
[Injection(Named = nameof(BarcodeQueryService))]
public class BarcodeQueryService : BarModelService
{
    /// <summary>
    /// 构造函数<br />
    /// 说明：不要删除，没有什么用，仅仅是为了能让依赖注入容器实例化该类
    /// </summary>
    public BarcodeQueryService(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    #region 覆盖操作

    /// <inheritdoc />
    public override Task<long> Build(string modelKey, BarModelBuildInput input)
    {
        // Any request that reaches Build through this model fails with NotSupportedException.
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    protected override void NewBarcodeMapping(string modelKey, Dictionary<string, object> billRow, BarBarcode barcode)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    protected override void BeforeBillPage(string modelKey, BarModelBillPageInput input, BarBillDataQueryParam queryParam)
    {
        // Any bill paging that calls this hook fails before a bill query is built.
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    protected override List<QueryCondition> BarcodeModelConditions(string modelKey)
    {
        // The query model builds no barcodes of its own, so it lists the barcodes of every model.
        return [];
    }

    /// <inheritdoc />
    protected override void BeforeBarcodePage(string modelKey, BarModelBarcodePageInput input, ISugarQueryable<object> query)
    {
        // The base hook runs first, so its filters stay in place and the organization filter is
        // added on top of them.
        base.BeforeBarcodePage(modelKey, input, query);

        // 组织隔离：通过配置控制是否启用，启用时按用户可访问的组织编码过滤
        if (BarcodeService.IsEnableCloudOrgFilter())
        {
            // Each organization number becomes its own parameter, so no values are pasted into the
            // SQL text.
            var orgNumbers = BarcodeService.GetUserCloudOrgNumberByUserId();
            switch (orgNumbers.Count)
            {
                case > 0:
                    // For numbers ["A","B"] this builds the clause OrgNumber IN
                    // (@cloudOrgNumber0,@cloudOrgNumber1) with "A" and "B" bound.
                    var orgParams = orgNumbers.Select((s, i) => new SugarParameter($"@cloudOrgNumber{i}", s)).ToList();
                    query.Where("OrgNumber IN (" + string.Join(",", orgParams.Select(p => p.ParameterName)) + ")", orgParams);
                    break;
                default:
                    // With no organizations the list gets the single value "-1", so the IN list is
                    // never empty and only rows whose OrgNumber is "-1" can match. This adds to
                    // the list that GetUserCloudOrgNumberByUserId returned.
                    orgNumbers.Add("-1");
                    var defaultOrgParams = orgNumbers.Select((s, i) => new SugarParameter($"@cloudOrgNumber{i}", s)).ToList();
                    query.Where("OrgNumber IN (" + string.Join(",", defaultOrgParams.Select(p => p.ParameterName)) + ")", defaultOrgParams);
                    break;
            }
        }
    }

    #endregion
}
