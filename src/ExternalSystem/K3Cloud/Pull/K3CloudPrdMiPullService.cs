/*
 * Pulls production orders from the K3Cloud PRD_MO form and turns each order line into one local
 * PrdMi record. OnEsQuery builds the remote query and stamps each row with a composite key made
 * from the bill number and the line sequence. The bill-number overrides point the base class at
 * that key. For new records, OnLocalObjectDefaultValue assigns an id and a generated bill number.
 * OnLocalObjectMapped then copies fields, resolves material and unit through GetLocalObjectOrPull,
 * looks up the production BOM bill number and builds operation entries from a routing. Existing
 * records outside Create status are rejected, and each saved record is then audited.
 */
using Admin.NET.Core.Service;
using Furion.DependencyInjection;
using MapsterMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using Lanvirex.Core.Options;
using SqlSugar;
using System.Linq.Expressions;
using Yitter.IdGenerator;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 金蝶云星空 生产订单 下游自动同步拉取服务
/// </summary>
[Injection(Named = "K3Cloud:PrdMi")]
public class K3CloudPrdMiPullService : K3CloudBasePullService<PrdMi, PrdMiEntry>
{
    /// <summary>
    /// Generates the local BillNo for new records and is resolved from the provider in the
    /// constructor.
    /// </summary>
    SysCodeRuleService _codeRuleService;

    public K3CloudPrdMiPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
        : base(scopeFactory, serviceProvider)
    {
        _codeRuleService = serviceProvider.GetService<SysCodeRuleService>();
    }

    /// <summary>
    /// This is the local service the base class uses for PrdMi records.
    /// </summary>
    protected override ILanvirexService<PrdMi> GetEntityService()
    {
        return ServiceProvider.GetService<PrdMiService>();
    }

    protected override async Task<EsSyncPullResult> OnEsQuery(EsSyncPullSetting pullSetting,
        DateTime? queryBeginTime = null, DateTime? queryEndTime = null, IList<string> queryBillNos = null)
    {
        var client = K3CloudInterface.GetK3CloudClient();
        // The aliases in FieldKeys are the row keys read later, such as FMaterialIdNumber,
        // FLot_TEXT, FEntryID and FEntrySeq.
        var queryBillParam = new QueryBillParam
        {
            FormId = "PRD_MO",
            FieldKeys =
            [
                "FID AS FID",
                "FBillNo",
                "FDate",
                "FMaterialId.FNumber AS FMaterialIdNumber",
                "FUnitId.FNumber AS FUnitIdNumber",
                "FProductType",
                "FWorkShopID",
                "FWorkShopID.FNumber AS FWorkShopIDNumber",
                "FWorkShopID.FName AS FWorkShopIDName",
                "FQty",
                "FLot.FNumber AS FLot_TEXT",
                "FTreeEntity_FEntryId AS FEntryID",
                "FTreeEntity_FSeq AS FEntrySeq",
                "FSaleOrderNo",
                "FSrcBillNo",
                "FPlanFinishDate",
                "FPlanStartDate",
                "FBomId.FNumber AS FBomIdNumber",
                "FBomId.FName AS FBomIdName",
                "F_ora_Text_qtr1",
                "F_ora_Integer_qtr"
            ]
        };

        // Only the tenant with this exact id gets the status filters and has the optional range
        // applied to FConveyDate; every other tenant has the range applied to FDate instead.
        if (UserManager.TenantId == 1300000000001)
        {
            // Both FStatus filters carry the same group name as their fourth argument.
            queryBillParam.Filters =
            [
                new QueryFilter("FDocumentStatus", QueryType.Equals, "C"),
                new QueryFilter("FStatus", QueryType.Equals, "3", "FStatus分组"),
                new QueryFilter("FStatus", QueryType.Equals, "4", "FStatus分组")
            ];

            // 日期范围查询条件
            if (queryBeginTime != null)
                queryBillParam.Filters.Add(new QueryFilter("FConveyDate", QueryType.GreaterThanOrEquals, queryBeginTime));
            if (queryEndTime != null)
                queryBillParam.Filters.Add(new QueryFilter("FConveyDate", QueryType.LessThanOrEquals, queryEndTime));
        }
        else
        {
            // 日期范围查询条件
            if (queryBeginTime != null)
                queryBillParam.Filters.Add(new QueryFilter("FDate", QueryType.GreaterThanOrEquals, queryBeginTime));
            if (queryEndTime != null)
                queryBillParam.Filters.Add(new QueryFilter("FDate", QueryType.LessThanOrEquals, queryEndTime));
        }

        // 自定义条件
        queryBillParam.CustomFilter = (queryBillNos?.Count ?? 0) == 0
            ? ""
            : "(" + string.Join(" OR ", queryBillNos.Select(u => $"FBillNo='{u?.Replace("'", "''")}'")) + ")";
        var queryResult = await client.QueryBillData(queryBillParam);
        foreach (var esRow in queryResult)
        {
            // 复合生成单据编号 单据编号+单据行号
            esRow["_FBillNo"] = $"{esRow["FBillNo"]}_{esRow["FEntrySeq"]}";
        }

        // The serialized query is returned in Param alongside the rows.
        return new EsSyncPullResult
        {
            BizKey = pullSetting.EsBizKey,
            Param = queryBillParam.ToJson(),
            Result = queryResult
        };
    }

    protected override Task OnLocalObjectSaved(PrdMi localObject, List<Dictionary<string, object>> esBillRows)
    {
        base.OnLocalObjectSaved(localObject, esBillRows);

        // After the base handling, the saved record is audited by its id; Wait blocks until the
        // audit finishes, so an audit failure surfaces here.
        var service = ServiceProvider.GetRequiredService<PrdMiService>();
        service.AuditAsync(new IdsInput { Ids = [localObject.Id] }).Wait();

        return Task.CompletedTask;
    }

    protected override Task AfterLocalObjectQuery(ISugarQueryable<PrdMi> query, PrdMi localObject)
    {
        base.AfterLocalObjectQuery(query, localObject);

        // A null localObject means no existing local record matched, so there is nothing to check.
        if (localObject == null)
        {
            return Task.CompletedTask;
        }

        // 判断单据的状态(创建状态下，可以进行修改)
        if (localObject.DocumentStatus != DocumentStatus.Create)
        {
            throw new Exception($"单据：{localObject.BillNo} 非创建状态，跳过处理");
        }

        return Task.CompletedTask;
    }


    /// <summary>
    /// Null is returned for every row, so no local entry is ever matched to an external row.
    /// </summary>
    protected override Task<PrdMiEntry> GetExistLocalDetailObject(IList<PrdMiEntry> localDetailObjects,
        Dictionary<string, object> esBillRow)
    {
        // 重置 跳过更新
        return Task.FromResult<PrdMiEntry>(null);
    }

    /// <summary>
    /// This matches the composite key written in OnEsQuery and pairs with the local EsBillNo field
    /// named below.
    /// </summary>
    protected override string GetEsObjectBillNoField()
    {
        return "_FBillNo";
    }

    protected override string GetDetailFieldName(Type modelType)
    {
        return "";
    }

    protected override string GetLocalObjectBillNoField()
    {
        return nameof(EsBillEntityBase.EsBillNo);
    }

    protected override async Task OnLocalObjectDefaultValue(PrdMi localObject,
        Dictionary<string, object> esBillFirstRow)
    {
        await base.OnLocalObjectDefaultValue(localObject, esBillFirstRow);


        // New records get a fresh id, the current local time and a bill number from the code rule
        // keyed "PrdMi_BillNo"; the record itself is passed to the generator.
        localObject.Id = YitIdHelper.NextId();
        localObject.CreateTime = DateTime.Now;
        localObject.BillNo = await _codeRuleService.GenerateNoAsync(nameof(PrdMi) + "_"
            + nameof(EsBillEntityBase.BillNo), localObject);
    }

    protected override async Task OnLocalObjectMapped(PrdMi localObject, List<Dictionary<string, object>> esBillRows,
        bool isAdd = false)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        // Only the first row is used because each composite key covers a single order line; an
        // empty list throws here.
        var esBillFirstRow = esBillRows[0];

        localObject.EsBillNo = esBillFirstRow["_FBillNo"]?.ToString() ?? "";
        localObject.EsId = esBillFirstRow["FID"]?.ToString() ?? "";
        localObject.EsEntryId = esBillFirstRow["FEntryID"]?.ToString() ?? "";
        // Convert.ToDateTime and Convert.ToInt32 turn a null value into DateTime.MinValue and 0,
        // so a missing FDate or F_ora_Integer_qtr does not throw.
        localObject.Date = Convert.ToDateTime(esBillFirstRow["FDate"]);


        // The material is looked up by number and pulled from K3Cloud if needed; a null result
        // leaves MaterialId unchanged and also skips the routing step below.
        var material = await GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial),
            esBillFirstRow["FMaterialIdNumber"]?.ToString() ?? "");
        if (material != null)
        {
            localObject.MaterialId = material.Id;
        }

        localObject.BatchNo = esBillFirstRow["FLot_TEXT"]?.ToString() ?? "";
        localObject.PurchaseBillNo = esBillFirstRow["F_ora_Text_qtr1"]?.ToString() ?? "";
        localObject.PurchaseBillSeq = Convert.ToInt32(esBillFirstRow["F_ora_Integer_qtr"]);

        var unit = await GetLocalObjectOrPull<BdUnit>(EsType, nameof(BdUnit),
            esBillFirstRow["FUnitIdNumber"]?.ToString() ?? "");
        if (unit != null)
        {
            localObject.UnitId = unit.Id;
        }

        localObject.Qty = Convert.ToDecimal(esBillFirstRow["FQty"]);
        // An empty or missing plan date becomes null rather than DateTime.MinValue.
        localObject.PlanFinishDate = string.IsNullOrEmpty(esBillFirstRow["FPlanFinishDate"]?.ToString() ?? "")
            ? null
            : Convert.ToDateTime(esBillFirstRow["FPlanFinishDate"]);
        localObject.PlanStartDate = string.IsNullOrEmpty(esBillFirstRow["FPlanStartDate"]?.ToString() ?? "")
            ? null
            : Convert.ToDateTime(esBillFirstRow["FPlanStartDate"]);

        // 查询生产用料清单
        if (string.IsNullOrEmpty(localObject.PpBomBillNo))
        {
            var client = K3CloudInterface.GetK3CloudClient();
            var mo = new QueryBillParam
            {
                FormId = "PRD_PPBOM",
                FieldKeys = ["FBillNo"],
                Filters =
                [
                    new QueryFilter("FMoId", QueryType.Equals, localObject.EsId),
                    new QueryFilter("FMOEntryID", QueryType.Equals, localObject.EsEntryId)
                ]
            };
            var moData = await client.QueryBillData(mo);
            localObject.PpBomBillNo = moData?.FirstOrDefault()?["FBillNo"]?.ToString() ?? "";
        }

        // Operation entries are built only when the record has none, so pulling the same order
        // again does not add a second set.
        if (localObject.Entries == null || localObject.Entries.Count == 0)
        {
            EngRoute route = null;
            // The material's own routing is used first. Otherwise the first routing for its
            // material group is used, and no routing is looked up when the material is null.
            if (material != null && material.RouteId != null)
            {
                route = await Rep.Context.Queryable<EngRoute>()
                    .IncludeNavCol()
                    .FirstAsync(u => u.Id == material.RouteId);
            }
            else if (material != null)
            {
                // The MaterialGroupId null check sits inside the predicate, so a material without
                // a group matches no routing row.
                route = await Rep.Context.Queryable<EngRoute>()
                    .IncludeNavCol()
                    .FirstAsync(u => u.MaterialGroupId == material.MaterialGroupId
                        && material.MaterialGroupId != null);
            }

            if (route != null)
            {
                localObject.RouteId = route.Id;

                var entries = new List<PrdMiEntry>();

                foreach (var routeEntry in route.Entries)
                {
                    var oper = Rep.Context.Queryable<EngOper>().First(f => f.Id == routeEntry.OperId)
                        ?? new EngOper();

                    // Each routing step becomes one Waiting operation with the order's full Qty as
                    // OperQty and is linked to the order through Id; the nullable inspection and
                    // check flags default to false.
                    entries.Add(new PrdMiEntry
                    {
                        EntryId = YitIdHelper.NextId(),
                        Id = localObject.Id,
                        Seq = routeEntry.Seq,
                        OperStatus = PrdOperStatus.Waiting,
                        OperNo = routeEntry.OperNo,
                        OperId = routeEntry.OperId,
                        Memo = routeEntry.Memo,
                        WorkTime = routeEntry.WorkTime,
                        NeedEquipment = routeEntry.Oper.NeedEquipment,
                        IsLastInspect = routeEntry.IsLastInspect ?? false,
                        IsFirstInspect = routeEntry.IsFirstInspect ?? false,
                        IsOutSrc = routeEntry.Oper.IsOutSrc,
                        OperQty = localObject.Qty,
                        IsBindRawMaterialBarcode = routeEntry.IsBindRawMaterialBarcode,
                        IsCollectEquipmentImage = routeEntry.IsCollectEquipmentImage,
                        IsCheckPassStation = routeEntry.IsCheckPassStation,
                        IsEquipmentApiReceive = routeEntry.IsEquipmentApiReceive,
                        IsPreOperStartCheck = routeEntry.IsPreOperStartCheck ?? false,
                        IsManualCreate = false
                    });
                }

                // The entries are inserted directly through the repository, not through the
                // record's Entries collection.
                await Rep.Change<PrdMiEntry>().InsertRangeAsync(entries);

                localObject.IsExistOper = true;
            }
        }
    }

    /// <summary>
    /// FNumber is the remote bill-number field handed to the base class for its queries.
    /// </summary>
    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
    {
        return "FNumber";
    }


    /// <summary>
    /// FAPPROVEDATE is the only time field handed to the base class.
    /// </summary>
    protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        return new()
        {
            "FAPPROVEDATE",
        };
    }
}
