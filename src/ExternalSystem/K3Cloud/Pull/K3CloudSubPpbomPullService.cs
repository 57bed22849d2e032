/*
 * Pulls K3 Cloud subcontract material lists into local outbound notices, reusing the
 * outbound-notice pull and changing only which source fields are queried and how they are mapped.
 * The query asks for the aliased fields in GetQueryFieldKeys, limited by approve date, bill
 * number, the supply organisation and a document status of C. Header fields are read from the
 * first returned row, and each row becomes an entry matched to earlier ones by source entry id.
 * Referenced warehouses, suppliers, materials, areas, units and owners are resolved by number
 * through GetLocalObjectOrPull.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;



/// <summary>
/// 委外用料清单
/// </summary>
[Furion.DependencyInjection.Injection(Named = "K3Cloud:SubPpbom")]
public class K3CloudSubPpbomPullService : K3CloudStkOutNoticePullService
{
    private readonly SqlSugarRepository<BdMaterial> _repMaterial;
    public K3CloudSubPpbomPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
        _repMaterial = serviceProvider.GetService<SqlSugarRepository<BdMaterial>>();
    }

    /// <summary>
    /// 获取已经存在的本地明细对象
    /// </summary>
    /// <param name="localDetailObjects"></param>
    /// <param name="esBillRow"></param>
    /// <returns></returns>
    protected override Task<StkOutNoticeEntry> GetExistLocalDetailObject(IList<StkOutNoticeEntry> localDetailObjects,
        Dictionary<string, object> esBillRow)
    {
        // Compares the stored EsEntryId with the row's FEntryID as text; a null FEntryID becomes
        // an empty string, so it would match an entry whose EsEntryId is also empty.
        return Task.FromResult(localDetailObjects.FirstOrDefault(u =>
            u.EsEntryId == (esBillRow["FEntryID"]?.ToString() ?? "")));
    }


    /// <summary>
    /// 获取ES对象中单据号字段
    /// </summary>
    /// <returns></returns>
    protected override string GetEsObjectBillNoField()
    {
        return "FBillNo";
    }

    /// <summary>
    /// 获取本地对象中单据号字段
    /// </summary>
    /// <returns></returns>
    protected override string GetLocalObjectBillNoField()
    {
        return "EsBillNo";
    }

    /// <summary>
    /// 获取查询单据号字段
    /// </summary>
    /// <param name="pullSetting"></param>
    /// <returns></returns>
    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
    {
        return "FBillNo";
    }

    /// <summary>
    /// 获取限制时间范围字段
    /// </summary>
    /// <param name="pullSetting"></param>
    /// <returns></returns>
    protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        // Only FApproveDate bounds the time window, so bills are selected by approval time rather
        // than creation time.
        return new List<string>(new[] { "FApproveDate" });
    }

    /// <summary>
    /// 获取单据类型编码
    /// </summary>
    /// <returns></returns>
    protected override string GetBillTypeNumber(Dictionary<string, object> esBillRow)
    {
        // Constant for every row; the row is not read.
        return "WWYLQD";
    }

    /// <summary>
    /// 获取查询的字段
    /// </summary>
    /// <param name="pullSetting"></param>
    /// <returns></returns>
    protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
    {
        // The "X AS Y" aliases name the dictionary keys read back during mapping, e.g.
        // FSupplyOrg.FNumber arrives as FSupplyOrgNumber and FEntity_FEntryID as FEntryID.
        return new List<string>(new[]
        {
            "FID AS FID", "FBillNo", "FCreateDate", "FSupplyOrg.FNumber AS FSupplyOrgNumber",
            "FDescription", "FEntity_FEntryID AS FEntryID", "FEntity_FSeq AS FEntrySeq",
            "FMaterialID2.FNumber AS FMaterialID2Number", "FLot.FNumber AS FLot_TEXT",
            "FStockID", "FMustQty", "FUnitID2.FNumber AS FUnitID2Number",
            "FOwnerID.FNumber AS FOwnerIDNumber", "FSupplierId.FNumber AS FSupplierIdNumber",
            "FSubReqBillNO", "FMaterialID.FNumber AS FMaterialIDNumber", "FQty",
        });
    }

    /// <summary>
    /// 查询前
    /// </summary>
    /// <param name="queryBillParam"></param>
    protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
    {
        base.BeforeEsQuery(pullSetting, queryBillParam);
        // Adds the organisation condition on the supply organisation number, the same value that
        // later picks the warehouse.
        AddOrgQueryBillParam(pullSetting, queryBillParam, "FSupplyOrg.FNumber");
        // Only bills whose FDocumentStatus equals C are fetched.
        queryBillParam.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));
    }


    /// <summary>
    /// 同步完成本地对象后，可填充其他相关信息
    /// </summary>
    /// <param name="localObject"></param>
    /// <param name="esBillRows"></param>
    /// <param name="isAdd"></param>
    protected override async Task OnLocalObjectMapped(StkOutNotice localObject,
        List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        var esBillRow = esBillRows[0];
        // The warehouse is found by the supply organisation's number, not by a stock field; an
        // unresolved one is stored as 0.
        localObject.WarehouseId =
            (await GetLocalObjectOrPull<BdWarehouse>(EsType, nameof(BdWarehouse),
                    esBillRow["FSupplyOrgNumber"]?.ToString() ?? ""))
                ?.Id ?? 0L;
        // Cleared on every pull, including updates of existing bills.
        localObject.CustomerId = null;
        localObject.DepartmentId = null;
        // Only the date part of the creation time is kept.
        localObject.Date = Convert.ToDateTime(esBillRow["FCreateDate"]).Date;
        localObject.EsBillNo = esBillRow["FBillNo"]?.ToString() ?? "";
        localObject.EsId = esBillRow["FID"]?.ToString() ?? "";
        localObject.Memo = esBillRow["FDescription"]?.ToString() ?? "";
        localObject.SupplierId =
            (await GetLocalObjectOrPull<BdSupplier>(EsType, nameof(BdSupplier),
                esBillRow["FSupplierIdNumber"]?.ToString() ?? ""))
                ?.Id ?? 0L;
        localObject.WorkBillNo = esBillRow["FSubReqBillNO"]?.ToString() ?? "";
        // The header material (FMaterialIDNumber) goes to ProductMaterialId, separate from the
        // FMaterialID2 material each entry carries.
        localObject.ProductMaterialId =
            (await GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial),
                esBillRow["FMaterialIDNumber"]?.ToString() ?? ""))
                ?.Id ?? 0L;
        localObject.OrderQty = Convert.ToDecimal(esBillRow["FQty"]?.ToString() ?? "");
        // The base hook runs last, so any field it also assigns ends with its value rather than
        // the one set above.
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
    }

    /// <summary>
    /// 将ES对象转为本地明细对象
    /// </summary>
    /// <param name="localDetailObject"></param>
    /// <param name="esBillRow"></param>
    protected override async Task OnLocalDetailObjectMapped(StkOutNoticeEntry localDetailObject,
        Dictionary<string, object> esBillRow)
    {
        // A null FEntrySeq converts to 0; a non-numeric value throws.
        localDetailObject.Seq = Convert.ToInt32(esBillRow["FEntrySeq"]);
        localDetailObject.EsEntryId = esBillRow["FEntryID"]?.ToString() ?? "";
        localDetailObject.MaterialId =
            (await GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial),
                    esBillRow["FMaterialID2Number"]?.ToString() ?? ""))
                ?.Id ?? 0L;
        localDetailObject.BatchNo = esBillRow["FLot_TEXT"]?.ToString() ?? "";
        localDetailObject.ProduceDate = null;
        localDetailObject.ExpiryDate = null;
        // Unlike the other references, an unresolved area leaves WhAreaId null instead of 0.
        localDetailObject.WhAreaId =
            (await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea),
                esBillRow["FStockID"]?.ToString() ?? ""))?.Id;
        // Entry quantity is the required quantity FMustQty, not FQty, which feeds the header's
        // OrderQty.
        localDetailObject.Qty = Convert.ToDecimal(esBillRow["FMustQty"]);
        localDetailObject.UnitId =
            (await GetLocalObjectOrPull<BdUnit>(EsType, nameof(BdUnit),
                    esBillRow["FUnitID2Number"]?.ToString() ?? ""))
                ?.Id ?? 0L;
        localDetailObject.OwnerId =
            (await GetLocalObjectOrPull<BdOwner>(EsType, nameof(BdOwner),
                    esBillRow["FOwnerIDNumber"]?.ToString() ?? ""))
                ?.Id ?? 0L;
        // Called after the entry fields above are set, as in the header hook.
        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
    }
}
