/*
 * Base for pulling K3Cloud bills into local entities. OnEsQuery builds the query parameters from
 * the pull setting's form id, field keys and custom filter, adds bill-number and time filters, and
 * lets subclasses adjust them. It then sends the query and returns the raw rows with the
 * serialized parameters. Subclasses choose the bill-number field, time fields and extra fields
 * through virtual methods. The second half maps K3Cloud stock locations to local BdWhLoc rows and
 * inserts the ones that are missing under a given warehouse area.
 */
using Admin.NET.Core;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 拉取金蝶云单据任务：按拉取设置的表单（EsBizKey）、字段与过滤条件查询金蝶云
/// </summary>
/// <typeparam name="TLocalObject"></typeparam>
/// <typeparam name="TLocalObjectDetail"></typeparam>
public abstract class K3CloudBasePullService<TLocalObject, TLocalObjectDetail>
    : BaseEsSyncPullService<TLocalObject, TLocalObjectDetail>
    where TLocalObject : EntityBase, new()
    where TLocalObjectDetail : class, new()
{
    /// <summary>
    /// 金蝶云接口
    /// </summary>
    protected K3CloudInterface K3CloudInterface { get; }

    /// <summary>
    /// 当前用户
    /// </summary>
    protected UserManager UserManager { get; }

    /// <summary>
    /// 库位仓储
    /// </summary>
    protected SqlSugarRepository<BdWhLoc> WhLocRep { get; }

    /// <summary>
    /// GetService returns null for an unregistered service, so a missing registration leaves the
    /// property null here rather than throwing.
    /// </summary>
    protected K3CloudBasePullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
        : base(scopeFactory, serviceProvider)
    {
        K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        WhLocRep = serviceProvider.GetService<SqlSugarRepository<BdWhLoc>>();
        UserManager = serviceProvider.GetService<UserManager>();
    }

    #region 查询
    protected override async Task<EsSyncPullResult> OnEsQuery(EsSyncPullSetting pullSetting, DateTime? queryBeginTime = null, DateTime? queryEndTime = null,
        IList<string> queryBillNos = null)
    {
        // A setting without EsBizFilter sends an empty custom filter.
        var queryBillParam = new QueryBillParam
        {
            FormId = pullSetting.EsBizKey,
            FieldKeys = GetQueryFieldKeys(pullSetting),
            CustomFilter = pullSetting.EsBizFilter ?? "",
        };
        // 单号之间、时间字段之间为或的关系
        foreach (var billNo in queryBillNos ?? new List<string>())
            queryBillParam.Filters.Add(new QueryFilter(GetQueryBillNoField(pullSetting), QueryType.Equals, billNo, "BillNo"));
        // Each time field gets a begin filter and an end filter for each bound that is given. Two
        // fields with both bounds add four filters. With the default empty list, the time range is
        // ignored.
        foreach (var timeField in GetQueryTimeFields(pullSetting))
        {
            if (queryBeginTime.HasValue) queryBillParam.Filters.Add(new QueryFilter(timeField, QueryType.GreaterThanOrEquals, queryBeginTime.Value, "BeginTime"));
            if (queryEndTime.HasValue) queryBillParam.Filters.Add(new QueryFilter(timeField, QueryType.LessThanOrEquals, queryEndTime.Value, "EndTime"));
        }
        // This runs after all filters are added, so a subclass sees the final list and can append
        // to it, for example with AddOrgQueryBillParam.
        BeforeEsQuery(pullSetting, queryBillParam);

        var result = await K3CloudInterface.GetK3CloudClient().QueryBillData(queryBillParam);
        AfterEsQuery(pullSetting, queryBillParam, result);

        // Param records the parameters as sent, including any changes made in BeforeEsQuery.
        return new EsSyncPullResult
        {
            BizKey = pullSetting.EsBizKey,
            Param = JsonConvert.SerializeObject(queryBillParam),
            Result = result
        };
    }

    /// <summary>
    /// 查询的字段：单号字段与设置明细中的外部字段
    /// </summary>
    protected virtual List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
    {
        // The bill-number field comes first, then each setting entry's external field, with blanks
        // and duplicates removed. For example, FBillNo with entries FDate, FBillNo and an empty
        // name gives FBillNo, FDate.
        return new[] { GetEsObjectBillNoField() }.Concat(pullSetting.Entries?.Select(u => u.EsFieldName) ?? [])
            .Where(u => !string.IsNullOrEmpty(u)).Distinct().ToList();
    }

    /// <summary>
    /// 金蝶查询结果以别名为键，没有别名时为去掉 '.' 的字段（如 FMaterialId.FNumber 为 FMaterialIdFNumber）
    /// </summary>
    protected override string GetEsFieldNameOnResult(EsSyncPullSettingEntry settingEntry)
    {
        // The split on " AS " is case-sensitive. "FMaterialId.FNumber AS Mat" gives Mat, while
        // "FMaterialId.FNumber" gives FMaterialIdFNumber.
        var parts = settingEntry.EsFieldName.Split(" AS ", StringSplitOptions.TrimEntries);
        return parts.Length > 1 ? parts[^1] : parts[0].Replace(".", "");
    }

    /// <summary>
    /// 按单号查询时的过滤字段
    /// </summary>
    protected virtual string GetQueryBillNoField(EsSyncPullSetting pullSetting)
    {
        return GetEsObjectBillNoField();
    }

    /// <summary>
    /// 按时间区间查询时的过滤字段（为空则不按时间过滤）
    /// </summary>
    protected virtual List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        // Empty by default, so OnEsQuery ignores queryBeginTime and queryEndTime unless a subclass
        // returns fields.
        return new List<string>();
    }

    /// <summary>
    /// 查询前调整参数
    /// </summary>
    protected virtual void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
    {
    }

    /// <summary>
    /// 查询后处理结果
    /// </summary>
    protected virtual void AfterEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam, List<Dictionary<string, object>> result)
    {
    }

    /// <summary>
    /// 只查询本地已有仓库（库存组织）的数据：组织字段等于任一仓库的外部编码
    /// </summary>
    protected void AddOrgQueryBillParam(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam, string orgFieldKey)
    {
        // Only enabled warehouses with a non-empty EsNumber count. Duplicates are removed in
        // memory after the query. Each number adds one Equals filter in the Org group. With no
        // such warehouse, no filter is added and the query is not limited by organization.
        var orgNumbers = Rep.Context.Queryable<BdWarehouse>().Where(u => !u.IsForbid && u.EsNumber != null && u.EsNumber != "")
            .Select(u => u.EsNumber).ToList().Distinct().ToList();
        foreach (var orgNumber in orgNumbers)
            queryBillParam.Filters.Add(new QueryFilter(orgFieldKey, QueryType.Equals, orgNumber, "Org"));
    }
    #endregion

    #region 库位
    /// <summary>
    /// 仓库的仓位（维度）设置
    /// </summary>
    protected K3CloudClient.StockFlexInfo GetStockFlexInfo(long stockId)
    {
        return K3CloudInterface.GetK3CloudClient().GetStockFlexInfo(stockId);
    }

    /// <summary>
    /// 仓位的编码与名称：按仓库的维度顺序以 '.' 连接各维度值；仓库不启用仓位时取仓位值本身
    /// </summary>
    protected (string, string) GetStockLocNumberName(K3CloudClient.StockFlexInfo stockFlexInfo, K3CloudClient.StockLocInfo stockLocInfo)
    {
        // A location with Id 0, or a warehouse that does not use locations, keeps the location's
        // own number and name.
        if (stockLocInfo.Id == 0 || !stockFlexInfo.IsOpenLocation) return (stockLocInfo.Number, stockLocInfo.Name);
        var numbers = new string[stockFlexInfo.FlexKeys.Count];
        var names = new string[stockFlexInfo.FlexKeys.Count];
        for (var i = 0; i < stockFlexInfo.FlexKeys.Count; i++)
        {
            // Dimension values follow the warehouse's FlexKeys order. With warehouse keys A,B and
            // location keys B,A holding numbers 02,01, the result is "01.02". A key the location
            // lacks stays null, and string.Join writes it as empty: "01.".
            var index = stockLocInfo.FlexKeys.IndexOf(stockFlexInfo.FlexKeys[i]);
            if (index < 0) continue;
            numbers[i] = stockLocInfo.FlexNumbers[index];
            names[i] = stockLocInfo.FlexNames[index];
        }
        return (string.Join('.', numbers), string.Join('.', names));
    }

    /// <summary>
    /// 新建库区下的库位；编码为空时为库区的默认库位（编码、名称同库区）
    /// </summary>
    protected BdWhLoc CreateBdWhLoc(K3CloudClient.StockLocInfo stockLocInfo, BdWhArea whArea, string number, string name)
    {
        // For an empty number, both Number and EsNumber take the area's Number. This is what lets
        // GetOrCreateWhLoc find the default location again later.
        return new BdWhLoc
        {
            Id = Yitter.IdGenerator.YitIdHelper.NextId(),
            WarehouseId = whArea.WarehouseId,
            WhAreaId = whArea.Id,
            Number = string.IsNullOrEmpty(number) ? whArea.Number : number,
            Name = string.IsNullOrEmpty(name) ? whArea.Name : name,
            EsId = stockLocInfo == null ? "" : stockLocInfo.Id + "",
            EsNumber = string.IsNullOrEmpty(number) ? whArea.Number : number,
            IsForbid = false,
        };
    }

    /// <summary>
    /// 按金蝶仓位 Id 取库区下的库位，没有时新建；仓位 Id 为空或 0 时取库区的默认库位
    /// </summary>
    protected BdWhLoc GetOrCreateWhLoc(string esStockLocId, BdWhArea whArea)
    {
        // Without an area there is nothing to look up or create, so null is returned.
        if (whArea == null) return null;
        if (string.IsNullOrEmpty(esStockLocId) || esStockLocId == "0")
        {
            // The default location is the one in this area whose Number equals the area's Number.
            var defaultWhLoc = WhLocRep.GetFirst(u => u.WhAreaId == whArea.Id && u.Number == whArea.Number);
            if (defaultWhLoc != null) return defaultWhLoc;
            defaultWhLoc = CreateBdWhLoc(null, whArea, "", "");
            WhLocRep.Insert(defaultWhLoc);
            return defaultWhLoc;
        }

        // The lookup is scoped to the area, so the same K3Cloud location under another area gets
        // its own row.
        var whLoc = WhLocRep.GetFirst(u => u.WhAreaId == whArea.Id && u.EsId == esStockLocId);
        if (whLoc != null) return whLoc;
        // The id must be numeric, or Convert.ToInt64 throws. The area's EsId is passed as the
        // K3Cloud stock id to read its dimension settings.
        var stockLocInfo = K3CloudInterface.GetK3CloudClient().GetStockLocInfo(Convert.ToInt64(esStockLocId));
        var (number, name) = GetStockLocNumberName(GetStockFlexInfo(Convert.ToInt64(whArea.EsId)), stockLocInfo);
        whLoc = CreateBdWhLoc(stockLocInfo, whArea, number, name);
        // The new location is inserted at once through the repository, before the calling bill is
        // saved.
        WhLocRep.Insert(whLoc);
        return whLoc;
    }
    #endregion
}
