/*
 * Pulls audited purchase orders from K3Cloud and maps them onto local inbound notices, reusing the
 * inbound-notice pull flow and overriding its hooks. The query returns one row per order entry,
 * and each row also carries the order's header fields. The header is mapped from the first row of
 * a bill. Each row then becomes a detail line, matched to an existing detail by its K3Cloud entry
 * id. Warehouse, supplier, department, material, unit and owner are resolved through
 * GetLocalObjectOrPull before the base mapping runs.
 */
using Furion;
using Lanvirex.Application.Adapter.K3Cloud;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 金蝶云_采购订单(创建)
/// </summary>
[Injection(Named = "K3Cloud:NewPurPurchaseOrder")]
public class K3CloudNewPurPurchaseOrderPullService : K3CloudStkInNoticePullService
{
    public K3CloudNewPurPurchaseOrderPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override Task<StkInNoticeEntry?> GetExistLocalDetailObject(IList<StkInNoticeEntry> localDetailObjects, Dictionary<string, object?> esBillRow)
    {
        // Matches on the stored entry id. A missing FEntryID becomes "", so it matches only
        // details whose EsEntryId is empty; when nothing matches, the result is null.
        return Task.FromResult(localDetailObjects.FirstOrDefault(u => u.EsEntryId == (esBillRow["FEntryID"]?.ToString() ?? "")));
    }

    protected override async Task AfterLocalObjectQuery(ISugarQueryable<StkInNotice> query, StkInNotice localObject)
    {
        // An existing notice is unaudited and set to Draft before remapping, so it can be edited;
        // this runs for every matched notice; a new one is left alone.
        if (localObject == null) return;
        await App.GetService<StkInNoticeService>().UnAuditAsync(new IdsInput { Ids = new List<long> { localObject.Id } });
        localObject.DocumentStatus = DocumentStatus.Draft;
    }

    protected override string GetEsObjectBillNoField()
    {
        return "FBillNo";
    }

    protected override string GetLocalObjectBillNoField()
    {
        return nameof(StkInNotice.EsBillNo);
    }

    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
    {
        return "FBillNo";
    }

    protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        return new List<string>() { "FChangeDate", "FApproveDate" };
    }

    /// <summary>
    /// Exactly one FBillTypeID value maps to "WWCGDD"; every other value maps to "CGDD".
    /// </summary>
    protected override string GetBillTypeNumber(Dictionary<string, object?> esBillRow)
    {
        if (esBillRow["FBillTypeID"].ToString() == "6d01d059713d42a28bb976c90a121142")
        {
            return "WWCGDD";
        }
        return "CGDD";
    }

    protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
    {
        // The "AS" aliases set the keys that the mapping methods read back, such as FEntryID,
        // FEntrySeq, FMaterialIdNumber and FLot_TEXT. FPurchaseDeptId is read under its own name.
        return new List<string>()
        {
            "FID AS FID","FBillNo", "FDate", "FSupplierId.FNumber AS FSupplierIdNumber", "FPurchaseDeptId", "FReceiveOrgId.FNumber AS FReceiveOrgIdNumber",
      "FPOOrderEntry_FEntryID AS FEntryID","FPOOrderEntry_FSeq AS FEntrySeq","FMaterialId.FNumber AS FMaterialIdNumber","FLot.FNumber AS FLot_TEXT","FStockQty", "FStockUnitID.FNumber AS FStockUnitIDNumber",
      "FBillTypeID","FDEMANDBILLNO", "FDeliveryDate"
        };
    }

    protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
    {
        base.BeforeEsQuery(pullSetting, queryBillParam);
        // The base filters are kept, and this one is added after them, so only orders whose
        // FDocumentStatus equals "C" are returned.
        queryBillParam.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C", ""));
    }

    protected override async Task OnLocalObjectMapped(StkInNotice localObject, List<Dictionary<string, object?>> esBillRows, bool isAdd)
    {
        // The header fields repeat on every entry row, so reading them from the first row is
        // enough.
        var esBillRow = esBillRows[0];

        // The receiving organisation number is used to look up the warehouse. A failed lookup
        // gives 0 here, while supplier and department fall back to null.
        localObject.WarehouseId = (await this.GetLocalObjectOrPull<BdWarehouse>(EsType, nameof(BdWarehouse),
            (esBillRow["FReceiveOrgIdNumber"]?.ToString() ?? "")))?.Id ?? 0;
        localObject.CustomerId = null;
        localObject.SupplierId = (await this.GetLocalObjectOrPull<BdSupplier>(EsType, nameof(BdSupplier),
            (esBillRow["FSupplierIdNumber"]?.ToString() ?? "")))?.Id;
        localObject.DepartmentId = (await this.GetLocalObjectOrPull<BdDepartment>(EsType, nameof(BdDepartment),
            (esBillRow["FPurchaseDeptId"]?.ToString() ?? "")))?.Id;
        localObject.Date = Convert.ToDateTime(esBillRow["FDate"]);
        localObject.EsBillNo = esBillRow["FBillNo"]?.ToString() ?? "";
        localObject.EsId = esBillRow["FID"]?.ToString() ?? "";
        localObject.Memo = null;

        //需求计划单处理
        localObject.SalOrderNo = esBillRow["FDEMANDBILLNO"]?.ToString() ?? "";
        // RequestDate is left null when the row has no delivery date, rather than being converted.
        localObject.RequestDate = esBillRow["FDeliveryDate"] != null ? Convert.ToDateTime(esBillRow["FDeliveryDate"]) : null;

        // The base mapping runs last, so it sees the values set above.
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
    }

    protected override async Task OnLocalDetailObjectMapped(StkInNoticeEntry localDetailObject, Dictionary<string, object?> esBillRow)
    {
        // EsEntryId is set here, and GetExistLocalDetailObject uses it on later pulls to find this
        // detail again.
        localDetailObject.Seq = Convert.ToInt32(esBillRow["FEntrySeq"]);
        localDetailObject.EsEntryId = esBillRow["FEntryID"]?.ToString() ?? "";
        // Material and unit become 0 when their numbers cannot be resolved.
        localDetailObject.MaterialId = (await this.GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial),
            (esBillRow["FMaterialIdNumber"]?.ToString() ?? "")))?.Id ?? 0;
        localDetailObject.BatchNo = esBillRow["FLot_TEXT"]?.ToString() ?? "";
        localDetailObject.ProduceDate = null;
        localDetailObject.ExpiryDate = null;
        localDetailObject.WhAreaId = null;
        localDetailObject.Qty = Convert.ToDecimal(esBillRow["FStockQty"]);
        localDetailObject.UnitId = (await this.GetLocalObjectOrPull<BdUnit>(EsType, nameof(BdUnit),
            (esBillRow["FStockUnitIDNumber"]?.ToString() ?? "")))?.Id ?? 0;
        // The owner is looked up with the same receiving organisation number as the warehouse.
        localDetailObject.OwnerId = (await this.GetLocalObjectOrPull<BdOwner>(EsType, nameof(BdOwner),
            (esBillRow["FReceiveOrgIdNumber"]?.ToString() ?? "")))?.Id ?? 0;

        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
    }
}
