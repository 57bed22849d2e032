/*
 * Pulls BdWhArea records from K3 Cloud and keeps their storage locations (WhLoc) in step with
 * them. Rows are paired by remote FID against local EsId and queried by FStockId and FAuditDate.
 * AfterEsQuery rewrites each row's FNumber into a composite and saves the raw value in _FNumber,
 * which OnLocalObjectMapped later uses as EsNumber. The mapping then links a warehouse, reads the
 * stock's flex settings, and either syncs each remote storage location in batches or ensures one
 * default location exists.
 */
namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 金蝶云仓位同步拉取服务类
/// </summary>
[Injection(Named = "K3Cloud:BdWhArea")]
public class K3CloudBdWhAreaPullService : K3CloudBasePullService<BdWhArea, object>
{
    /// <summary>
    /// 构造函数参数注入
    /// </summary>
    /// <param name="scopeFactory"></param>
    /// <param name="serviceProvider"></param>
    public K3CloudBdWhAreaPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override ILanvirexService<BdWhArea> GetEntityService()
    {
        return default;
    }

    protected override Task<object> GetExistLocalDetailObject(IList<object> localDetailObjects, Dictionary<string, object> esBillRow)
    {
        return Task.FromResult<object>(default);
    }

    protected override string GetEsObjectBillNoField()
    {
        return "FID";
    }

    protected override string GetLocalObjectBillNoField()
    {
        return "EsId";
    }

    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
    {
        return "FStockId";
    }

    protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        return new List<string> { "FAuditDate" };
    }

    /// <inheritdoc/>
    protected override void AfterEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam, List<Dictionary<string, object>> result)
    {
        base.AfterEsQuery(pullSetting, queryBillParam, result);

        foreach (var u in result)
        {
            // The raw number is saved before it is overwritten so the mapping step can still read
            // it. For example FNumber "A01" with FUseOrgIdNumber "100" becomes "A01-100", while
            // _FNumber keeps "A01".
            u["_FNumber"] = u["FNumber"];
            u["FNumber"] = $"{u["FNumber"]}-{u["FUseOrgIdNumber"]}";
        }
    }

    /// <inheritdoc/>
    protected override async Task OnLocalObjectMapped(BdWhArea localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);

        // 金蝶单据数据
        var esBillRow = esBillRows[0];

        // 禁用状态
        localObject.IsForbid = (esBillRow["FForbidStatus"]?.ToString() ?? "") == "B";

        // 外部系统单号
        localObject.EsNumber = esBillRow["_FNumber"]?.ToString() ?? "";

        // 先确保仓库同步过来
        var warehouse = await GetLocalObjectOrPull<BdWarehouse>(EsType, "BdWarehouse", esBillRow["FUseOrgIdNumber"]?.ToString() ?? "");
        // The warehouse is pulled from the remote system if needed, looked up by this row's
        // FUseOrgIdNumber. WarehouseId stays unchanged when no warehouse is found.
        if (warehouse != default) localObject.WarehouseId = warehouse.Id;

        // 获取金蝶客户端连接对象
        var client = K3CloudInterface.GetK3CloudClient();
        // FID is converted to an int. A null value gives 0, and non-numeric text throws
        // FormatException.
        var stockId = Convert.ToInt32(esBillRow["FID"]);

        // 获取当前仓库的辅助属性配置
        var stockFlexInfo = GetStockFlexInfo(stockId);
        // When location tracking is on, each remote storage location is mirrored. Otherwise only
        // one default location per area number and warehouse is kept.
        if (stockFlexInfo.IsOpenLocation)
        {
            // 获取当前仓库下所有存放位置
            var stockLocList = await GetStockStockLoc(stockId);

            #region 迭代批量存储位置并触发查询
            // Works through pages of 200. For 450 locations the pages hold 200, 200 and 50
            // entries, and the fourth page is empty, which ends the loop.
            var takeCount = 200;
            var takeIndex = 0;

            while (true)
            {
                // 分批获取存储位置
                var stockLocIds = stockLocList.Skip(takeIndex * takeCount).Take(takeCount).Select(u => Convert.ToInt64(u["FStockLocId"])).ToList();
                // An empty page means every location has been handled.
                if (stockLocIds.Count == 0) break;

                // 获取本批次对应的存储位置
                var whLocs = await WhLocRep.GetListAsync(u => stockLocIds.Select(o => o + "").Contains(u.EsId) && u.WhAreaId == localObject.Id);

                // The existing WhLocs for this page are loaded once above. They are matched by
                // EsId as a string, because EsId is compared against the string form of the remote
                // id.
                foreach (var stockLocId in stockLocIds)
                {
                    // 获取辅助资料编码和名称
                    var jsonObj = client.GetStockLocInfo(stockLocId);
                    var codeName = GetStockLocNumberName(stockFlexInfo, jsonObj);

                    // 获取对应的存储位置
                    var whLoc = whLocs.FirstOrDefault(o => o.EsId == stockLocId + "");
                    // An existing location is written back only when its code or name changed,
                    // which avoids an update for each unchanged row.
                    if (whLoc != default)
                    {
                        // 存在则是否需要更新
                        if (whLoc.Number != codeName.Item1 || whLoc.Name != codeName.Item2)
                        {
                            whLoc.Number = codeName.Item1;
                            whLoc.Name = codeName.Item2;
                            whLoc.EsNumber = codeName.Item1;

                            await WhLocRep.UpdateAsync(whLoc);
                        }
                    }
                    else
                    {
                        // 不存在则创建
                        whLoc = CreateBdWhLoc(jsonObj, localObject, codeName.Item1, codeName.Item2);
                        // New locations are built from the remote location data and tied to this
                        // area by CreateBdWhLoc.
                        await WhLocRep.InsertAsync(whLoc);
                    }
                }

                // Advances to the next page. The Skip offset is takeIndex times takeCount.
                takeIndex++;
            }

            #endregion
        }
        else
        {
            // 判断是否已存在本地默认存储位置
            var localWhArea = await WhLocRep.GetFirstAsync(u => u.Number == localObject.Number && u.WarehouseId == localObject.WarehouseId);
            // Only one default location is created for each area number and warehouse pair, so
            // repeated pulls insert none after the first.
            if (localWhArea == default)
            {
                // 不存在则创建
                var whLoc = CreateBdWhLoc(default, localObject, "", "");
                await WhLocRep.InsertAsync(whLoc);
            }
        }
    }

    // 获取金蝶库存组织的存放位置
    private Task<List<Dictionary<string, object>>> GetStockStockLoc(long stockId)
    {
        // 获取金蝶客户端连接对象
        var client = K3CloudInterface.GetK3CloudClient();

        // 构造请求参数
        var queryBillParam = new QueryBillParam
        {
            FormId = "BD_FLEXVALCOMSELECT",
            FieldKeys = new List<string> { "FStockId", "FStockId.FNumber AS FStockIdNumber", "FStockId.FName AS FStockIdName", "FStockLocId" },
            Filters = new List<QueryFilter>
            {
                new QueryFilter("FStockId", QueryType.Equals, stockId)
            }
        };

        // Returns the query task unawaited. Each row carries FStockLocId, which the caller
        // converts to long.
        return client.QueryBillData(queryBillParam);
    }
}
