/*
 * Pulls K3 Cloud subcontract material return bills into local inbound stock records, reusing the
 * inbound-stock pull and overriding only the queried fields and their mapping. Results are limited
 * by approve date, bill number, the stock organisation and a document status of C, and header
 * values are read from the first returned row. Each row becomes an entry matched to earlier ones
 * by source entry id and receives its destination area and location. References such as warehouse,
 * supplier, material, unit and owner are resolved by number through GetLocalObjectOrPull, with 0
 * stored when none is found.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;



/// <summary>
/// 委外退料单
/// </summary>
[Furion.DependencyInjection.Injection(Named = "K3Cloud:SubReturnMtrl")]
public class K3CloudSubReturnMtrlPullService : K3CloudStkInStockPullService
{
    public K3CloudSubReturnMtrlPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <summary>
    /// 获取已经存在的本地明细对象
    /// </summary>
    /// <param name="localDetailObjects"></param>
    /// <param name="esBillRow"></param>
    /// <returns></returns>
    protected override Task<StkInStockEntry> GetExistLocalDetailObject(IList<StkInStockEntry> localDetailObjects,
        Dictionary<string, object> esBillRow)
    {
        // Matches EsEntryId against FEntryID as text; a null FEntryID is treated as an empty
        // string, so it matches an entry whose EsEntryId is empty.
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
        // FApproveDate alone bounds the time window.
        return new List<string>(new[] { "FApproveDate" });
    }

    /// <summary>
    /// 获取单据类型编码
    /// </summary>
    /// <returns></returns>
    protected override string GetBillTypeNumber(Dictionary<string, object> esBillRow)
    {
        // Constant code; the row is not read.
        return "WYTLRKD";
    }

    /// <summary>
    /// 获取查询的字段
    /// </summary>
    /// <param name="pullSetting"></param>
    /// <returns></returns>
    protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
    {
        // Aliases set the keys that mapping reads, such as FStockOrgIdNumber and
        // FSubSupplierIdNumber; FStockId and FStockLocId come back under their own names.
        return new List<string>(new[]
        {
            "FID AS FID", "FBillNo", "FCreateDate", "FStockOrgId.FNumber AS FStockOrgIdNumber",
            "FDescription", "FEntity_FEntryID AS FEntryID", "FEntity_FSeq AS FEntrySeq",
            "FMaterialId.FNumber AS FMaterialIdNumber", "FLot.FNumber AS FLot_TEXT", "FStockId",
            "FStockLocId", "FQty", "FUnitID.FNumber AS FUnitIDNumber", "FOwnerId.FNumber AS FOwnerIdNumber",
            "FSubSupplierId.FNumber AS FSubSupplierIdNumber"
        });
    }

    /// <summary>
    /// 查询前
    /// </summary>
    /// <param name="queryBillParam"></param>
    protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
    {
        base.BeforeEsQuery(pullSetting, queryBillParam);
        // The organisation condition uses the stock organisation number, the same value later used
        // to find the warehouse.
        AddOrgQueryBillParam(pullSetting, queryBillParam, "FStockOrgId.FNumber");
        // Only bills whose FDocumentStatus equals C are fetched.
        queryBillParam.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));
    }


    /// <summary>
    /// 同步完成本地对象后，可填充其他相关信息
    /// </summary>
    /// <param name="localObject"></param>
    /// <param name="esBillRows"></param>
    /// <param name="isAdd"></param>
    protected override async Task OnLocalObjectMapped(StkInStock localObject,
        List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        var esBillRow = esBillRows[0];
        // The warehouse is looked up by the stock organisation's number.
        localObject.WarehouseId =
            (await GetLocalObjectOrPull<BdWarehouse>(EsType, nameof(BdWarehouse),
                    esBillRow["FStockOrgIdNumber"]?.ToString() ?? ""))
                ?.Id ?? 0L;
        // Cleared on every pull, updates included.
        localObject.CustomerId = null;
        localObject.DepartmentId = null;
        localObject.Date = Convert.ToDateTime(esBillRow["FCreateDate"]).Date;
        localObject.EsBillNo = esBillRow["FBillNo"]?.ToString() ?? "";
        localObject.EsId = esBillRow["FID"]?.ToString() ?? "";
        localObject.Memo = esBillRow["FDescription"]?.ToString() ?? "";
        // The supplier comes from the subcontract supplier field FSubSupplierIdNumber.
        localObject.SupplierId =
            (await GetLocalObjectOrPull<BdSupplier>(EsType, nameof(BdSupplier),
                esBillRow["FSubSupplierIdNumber"]?.ToString() ?? ""))
                ?.Id ?? 0L;
        // The base hook runs after these assignments, so any field it also sets keeps the base
        // value.
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
    }

    /// <summary>
    /// 将ES对象转为本地明细对象
    /// </summary>
    /// <param name="localDetailObject"></param>
    /// <param name="esBillRow"></param>
    protected override async Task OnLocalDetailObjectMapped(StkInStockEntry localDetailObject,
        Dictionary<string, object> esBillRow)
    {
        // A null FEntrySeq converts to 0; a non-numeric value throws.
        localDetailObject.Seq = Convert.ToInt32(esBillRow["FEntrySeq"]);
        localDetailObject.EsEntryId = esBillRow["FEntryID"]?.ToString() ?? "";
        localDetailObject.MaterialId =
            (await GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial),
                    esBillRow["FMaterialIdNumber"]?.ToString() ?? ""))
                ?.Id ?? 0L;
        localDetailObject.BatchNo = esBillRow["FLot_TEXT"]?.ToString() ?? "";
        localDetailObject.ProduceDate = null;
        localDetailObject.ExpiryDate = null;
        localDetailObject.Qty = Convert.ToDecimal(esBillRow["FQty"]);
        // An area that cannot be resolved falls back to 0.
        localDetailObject.DestWhAreaId = (await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea),
            esBillRow["FStockId"]?.ToString() ?? ""))?.Id ?? 0L;
        // The area is looked up again by FStockId and passed with the FStockLocId text to
        // GetOrCreateWhLoc; a null result stores 0.
        localDetailObject.DestWhLocId = GetOrCreateWhLoc(esBillRow["FStockLocId"]?.ToString() ?? "",
            (await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea),
                esBillRow["FStockId"]?.ToString() ?? "")))?.Id ?? 0L;
        localDetailObject.UnitId =
            (await GetLocalObjectOrPull<BdUnit>(EsType, nameof(BdUnit),
                    esBillRow["FUnitIDNumber"]?.ToString() ?? ""))
                ?.Id ?? 0L;
        localDetailObject.OwnerId =
            (await GetLocalObjectOrPull<BdOwner>(EsType, nameof(BdOwner),
                    esBillRow["FOwnerIdNumber"]?.ToString() ?? ""))
                ?.Id ?? 0L;
        // Called last, after every entry field above is set.
        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
    }
}
