/*
 * Pushes local batch-adjustment bills to K3Cloud as STK_LOTADJUST documents, writing each entry
 * twice: once as a destination row and once as a source row. AfterSetPushObject fills one
 * dictionary per entry with destination values (convert type "B"). BeforeSaveEsObject then numbers
 * each pair with a group, clones every dictionary into a source row (convert type "A") with the
 * source batch and dates, and puts all source rows in front. Batch and shelf-life flags come from
 * a blocking BD_MATERIAL query per entry. After a successful push, InnerPushQuery writes the ERP
 * bill id, bill number and entry ids back to the local bill.
 */
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Microsoft.Extensions.DependencyInjection;
using NewLife.Reflection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill;

/// <summary>
/// 同步批次调整单推单服务类.
/// </summary>
[Injection(Named = "K3Cloud:StkLotAdjust")]
public class K3CloudStkLotAdjustPushService : K3CloudBasePushService<StkBatchAdjustPushData>
{
    public K3CloudStkLotAdjustPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider) {}

    protected override BasePushHandle<StkBatchAdjustPushData> GetPushQuery()
    {
        // The handler limits the query to bill type "PHTZD" and runs the write-back after a push,
        // using the repository's database context.
        return new InnerPushQuery(ServiceProvider, Rep.Context);
    }

    #region Push

    protected override string RuleId => "";

    protected override string SourceFormId => "";

    protected override bool IsSumQtyToBeforePush => false;

    protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkBatchAdjustPushData localObject,
        Dictionary<string, object> pushObject)
    {
        await base.AfterSetPushObject(pushSetting, localObject, pushObject);

        // Runs one ERP query per entry and throws if the material is missing, which stops the push
        // of this object.
        var erpMaterialInfo = GetErpMaterialInfo(localObject.Entry_Material.EsNumber);
        pushObject["FDate"] = DateTime.Now;
        pushObject["FOwnerIdHead.FNumber"] = localObject.Entry_Owner.EsNumber;
        pushObject["FStockOrgId.FNumber"] = localObject.Bill_Warehouse.EsNumber;
        //目的
        pushObject["[FSTK_LOTADJUSTENTRY].FGroup"] = 0;
        // Marks this row as the destination side. The group value 0 above is only a placeholder;
        // BeforeSaveEsObject replaces it.
        pushObject["[FSTK_LOTADJUSTENTRY].FConvertType"] = "B";
        pushObject["[FSTK_LOTADJUSTENTRY].FMATERIALID.FNumber"] = localObject.Entry_Material.EsNumber;
        pushObject["[FSTK_LOTADJUSTENTRY].FUnitID.FNumber"] = localObject.Entry_Unit.EsNumber;
        pushObject["[FSTK_LOTADJUSTENTRY].FSTOCKID.FNumber"] = localObject.Entry_WhArea.EsNumber;
        pushObject["[FSTK_LOTADJUSTENTRY].FStockLocId.{stockLoc}.FNumber"] = localObject.Entry_WhLoc.EsId;

        // When the material has no batch management, an empty lot is sent. The two date fields
        // below follow the same rule using FIsKFPeriod.
        pushObject["[FSTK_LOTADJUSTENTRY].FLot.FNumber"] = !erpMaterialInfo.FIsBatchManage
            ? "" : localObject.Entry.DestBatchNo;
        pushObject["[FSTK_LOTADJUSTENTRY].FProduceDate"] = !erpMaterialInfo.FIsKFPeriod
            ? "" : localObject.Entry.DestProduceDate;
        pushObject["[FSTK_LOTADJUSTENTRY].FExpiryDate"] = !erpMaterialInfo.FIsKFPeriod
            ? "" : localObject.Entry.DestExpiryDate;

        // The source row is cloned from this dictionary, so both rows of a pair carry the same
        // quantity.
        pushObject["[FSTK_LOTADJUSTENTRY].FQty"] = localObject.Entry.Qty;
    }

    /// <summary>
    /// <inheritdoc />
    /// </summary>
    /// <param name="pushSetting"></param>
    /// <param name="localObjects"></param>
    /// <param name="pushObjects"></param>
    /// <returns></returns>
    protected override Task BeforeSaveEsObject(EsSyncPushSetting pushSetting, List<StkBatchAdjustPushData> localObjects,
        List<Dictionary<string, object>> pushObjects)
    {
        // Base is called before the source rows are added, and its task is returned at the end
        // without being awaited. Anything base does before its first await therefore sees only
        // destination rows.
        var task = base.BeforeSaveEsObject(pushSetting, localObjects, pushObjects);

        //源头
        var groupIndex = 0;
        var srcPushObjects = new List<Dictionary<string, object>>();
        foreach (var pushObject in pushObjects)
        {
            // Groups are 1-based, and localObjects must line up index by index with pushObjects.
            // For example, two entries give groups 1 and 2.
            groupIndex++;
            var localObject = localObjects[groupIndex - 1];
            pushObject["[FSTK_LOTADJUSTENTRY].FGroup"] = groupIndex;

            var erpMaterialInfo = GetErpMaterialInfo(localObject.Entry_Material.EsNumber);
            // The copy keeps every destination key, including FGroup and FQty, and uses a
            // case-insensitive comparer. It then overrides only the convert type, lot and dates
            // with the source values.
            var srcPushObject = new Dictionary<string, object>(pushObject, StringComparer.CurrentCultureIgnoreCase)
            {
                ["[FSTK_LOTADJUSTENTRY].FConvertType"] = "A",
                ["[FSTK_LOTADJUSTENTRY].FLot.FNumber"] = !erpMaterialInfo.FIsBatchManage
                    ? "" : localObject.Entry.SrcBatchNo,
                ["[FSTK_LOTADJUSTENTRY].FProduceDate"] = !erpMaterialInfo.FIsKFPeriod
                    ? "" : localObject.Entry.SrcProduceDate,
                ["[FSTK_LOTADJUSTENTRY].FExpiryDate"] = !erpMaterialInfo.FIsKFPeriod
                    ? "" : localObject.Entry.SrcExpiryDate,
            };
            srcPushObjects.Add(srcPushObject);
        }

        // With two entries the final list is [A1, A2, B1, B2]: all source rows come before all
        // destination rows.
        pushObjects.InsertRange(0, srcPushObjects);

        return task;
    }

    #endregion

    /// <summary>
    /// 获取ERP物料信息
    /// </summary>
    /// <param name="materialNumber"></param>
    /// <returns></returns>
    /// <exception cref="FriendlyException"></exception>
    public ErpMaterialInfo GetErpMaterialInfo(string materialNumber)
    {
        var api = App.GetService<K3CloudInterface>(ServiceProvider).GetK3CloudClient();
        var billQueryParam = new QueryBillParam
        {
            FormId = "BD_MATERIAL",
            FieldKeys = new List<string> { "FNumber", "FIsBatchManage", "FIsKFPeriod" },
            Filters = new List<QueryFilter>
            {
                new("FDocumentStatus", QueryType.Equals, "C"),
                new("FMATERIALID", QueryType.Equals, "#FMasterId"),
                new("FNumber", QueryType.Equals, materialNumber),
            },
            PageNo = 0,
            PageSize = 1
        };
        // Waits synchronously on the query result, so this method blocks the calling thread.
        var erpMaterials = api.QueryBillData(billQueryParam).Result;
        // No approved material with this number gives a friendly exception that shows the material
        // number.
        if (erpMaterials.IsNullOrEmpty())
        {
            throw Oops.Bah($"ERP不存在物料{materialNumber})");
        }

        // Only the first row is used. Each flag goes through Convert.ToBoolean, so its field value
        // must be convertible to bool.
        return new ErpMaterialInfo
        {
            MaterialNumber = erpMaterials[0]["FNumber"]?.ToString() ?? "",
            FIsBatchManage = Convert.ToBoolean(erpMaterials[0]["FIsBatchManage"]),
            FIsKFPeriod = Convert.ToBoolean(erpMaterials[0]["FIsKFPeriod"]),
        };
    }

    private class InnerPushQuery : StkBatchAdjustPushHandle
    {
        public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
            // Resolved once in the constructor. GetService yields null if the interface is not
            // registered.
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
        }

        /// <inheritdoc />
        protected override List<string> QueryBillTypes => new() { "PHTZD" };

        protected K3CloudInterface K3CloudInterface { get; }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        /// <param name="localObjects"></param>
        /// <param name="esSyncPushResult"></param>
        /// <param name="isByLastPushTime"></param>
        public override async Task UpdateFlag(List<StkBatchAdjustPushData> localObjects,
            EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);

            // A failed push leaves the local bill unchanged beyond what base.UpdateFlag does.
            if (esSyncPushResult.IsSuccess)
            {
                // The bill id is taken from the first object only, so the batch is treated as
                // belonging to one bill. An empty list throws here.
                var firstLocalObject = localObjects.First();
                // Looks up the pushed bill by its new number, aliasing the entry id and sequence
                // columns so they can be matched below.
                var query = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
                {
                    FormId = "STK_LOTADJUST",
                    FieldKeys = new List<string>
                    {
                        "FID", "FBillNo", "FSTK_LOTADJUSTENTRY_FEntryID AS FSerialSubEntityDetailID",
                        "FSTK_LOTADJUSTENTRY_FSEQ AS FSerialSubEntitySEQ"
                    },
                    Filters = new List<QueryFilter>
                    {
                        new("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo),
                    }
                });

                var bill = await Context.Queryable<StkBatchAdjust>().Includes(u => u.Entries)
                    .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);

                bill.EsId = esSyncPushResult.TargetId;
                bill.EsBillNo = esSyncPushResult.TargetBillNo;
                await Context.Updateable(bill).ExecuteCommandAsync();

                foreach (var entry in bill.Entries)
                {
                    // Entries are matched by sequence number. An entry with no matching ERP row
                    // keeps its existing EsEntryId.
                    var qur = query.FirstOrDefault(u => Convert.ToInt32(u["FSerialSubEntitySEQ"]) == entry.Seq);
                    if (qur != null)
                    {
                        entry.EsEntryId = qur["FSerialSubEntityDetailID"]?.ToString() ?? "";
                    }
                }

                // Saves every entry, including those that found no match.
                await Context.Updateable(bill.Entries).ExecuteCommandAsync();
            }
        }
    }
}
