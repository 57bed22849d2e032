/*
 * Takes a snapshot of current stock from the external system and stores it as local StkAdjustment
 * documents, reusing the K3CloudStkAdjustmentPullService pipeline. Headers are paired through the
 * stock number instead of a bill number: FStockIdNumber is matched with the local BillNo field,
 * and FStockId.FNumber is the query's bill-number field. Entries are matched by FID. No time field
 * is offered, the query keeps only rows with FBaseQty above zero, automatic audit is switched off,
 * and each header is dated on the day of the pull.
 */
namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull
{
    /// <summary>
    /// K3Cloud即时库存拉取
    /// </summary>
    [Injection(Named = "K3Cloud:StkInventory")]
    public class K3CloudStkInventoryPullService : K3CloudStkAdjustmentPullService
    {
        public K3CloudStkInventoryPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
        {
        }

        /// <summary>
        /// Adjustments produced by this pull are not audited automatically.
        /// </summary>
        protected override bool IsAutoAudit => false;

        protected override Task<StkAdjustmentEntry> GetExistLocalDetailObject(IList<StkAdjustmentEntry> localDetailObjects, Dictionary<string, object> esBillRow)
        {
            // The row's FID stands in as the entry key and is compared with EsEntryId; null is
            // read as an empty string.
            return Task.FromResult(localDetailObjects.FirstOrDefault(u => u.EsEntryId == (esBillRow["FID"]?.ToString() ?? "")));
        }

        protected override string GetEsObjectBillNoField()
        {
            return "FStockIdNumber";
        }

        protected override string GetLocalObjectBillNoField()
        {
            // BillNo is the local side of the header match, while OnLocalObjectMapped writes the
            // stock number into EsBillNo.
            return nameof(EsBillEntityBase.BillNo);
        }

        protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
        {
            return "FStockId.FNumber";
        }

        protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
        {
            // An empty list gives the base no time field to narrow the query by.
            return new List<string>();
        }

        protected override string GetBillTypeNumber(Dictionary<string, object> esBillRow)
        {
            return "KCTZRK";
        }

        /// <summary>
        /// 获取查询字段Keys
        /// </summary>
        /// <param name="pullSetting"></param>
        /// <returns></returns>
        protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
        {
            // FLot.FName is aliased FLOT_TEXT in upper case, and that is the key the detail hook
            // reads. Both stock and base units are queried, but only FBaseUnitIdNumber is mapped.
            return new List<string>()
            {
                "FID AS FID",
                "FOwnerId.FNumber AS FOwnerIdNumber",
                "FBaseQty",
                "FStockId.FNumber AS FStockIdNumber",
                "FMaterialId.FNumber AS FMaterialIdNumber",
                "FStockLocId",
                "FStockID",
                "FLot.FName AS FLOT_TEXT",
                "FStockUnitId.FNumber AS FStockUnitIdNumber",
                "FBaseUnitId.FNumber AS FBaseUnitIdNumber",
                "FStockOrgId.FNumber AS FStockOrgIdNumber",
                "FProduceDate",
                "FExpiryDate"
            };
        }

        protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
        {
            base.BeforeEsQuery(pullSetting, queryBillParam);
            AddOrgQueryBillParam(pullSetting, queryBillParam, "FStockOrgId.FNumber");
            // Rows with zero or negative FBaseQty are excluded, so only positive quantities become
            // entries.
            queryBillParam.Filters.Add(new QueryFilter("FBaseQty", QueryType.GreaterThan, "0"));
        }

        protected override async Task OnLocalObjectMapped(StkAdjustment localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
        {
            // 父实体仅考虑取第一条数据, 也可以考虑合并多行数据
            var esBillRow = esBillRows.First();

            // The warehouse is resolved from the stock organisation number, and an unresolved one
            // gives 0.
            localObject.WarehouseId = (await GetLocalObjectOrPull<BdWarehouse>(EsType, nameof(BdWarehouse), esBillRow["FStockOrgIdNumber"]?.ToString() ?? ""))?.Id ?? 0;

            localObject.DepartmentId = default;

            // The header date is the local date of the pull, not a value from the row.
            localObject.Date = DateTime.Now.Date;
            localObject.EsBillNo = esBillRow["FStockIdNumber"]?.ToString() ?? "";
            // EsId is cleared on every mapping, since headers are keyed by stock number.
            localObject.EsId = "";

            await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        }

        protected override async Task OnLocalDetailObjectMapped(StkAdjustmentEntry localDetailObject, Dictionary<string, object> esBillRow)
        {
            localDetailObject.MaterialId = (await GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial), esBillRow["FMaterialIdNumber"]?.ToString() ?? ""))?.Id ?? 0;
            localDetailObject.BatchNo = esBillRow["FLOT_TEXT"]?.ToString() ?? "";

            // Unlike the other pull mappings, a null date column leaves the entry's existing value
            // untouched instead of clearing it.
            if (esBillRow["FProduceDate"] != null)
            {
                localDetailObject.ProduceDate = Convert.ToDateTime(esBillRow["FProduceDate"]?.ToString() ?? "");
            }

            if (esBillRow["FExpiryDate"] != null)
            {
                localDetailObject.ExpiryDate = Convert.ToDateTime(esBillRow["FExpiryDate"]?.ToString() ?? "");
            }

            localDetailObject.WhAreaId = (await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FStockID"]?.ToString() ?? ""))!.Id;
            // The base quantity is paired with the base unit, so both must refer to the same
            // unit.
            localDetailObject.Qty = Convert.ToDecimal(esBillRow["FBaseQty"]);
            // The unit comes from FBaseUnitIdNumber, and an unresolved unit gives 0.
            localDetailObject.UnitId = (await GetLocalObjectOrPull<BdUnit>(EsType, nameof(BdUnit), esBillRow["FBaseUnitIdNumber"]?.ToString() ?? ""))?.Id ?? 0;
            localDetailObject.OwnerId = (await GetLocalObjectOrPull<BdOwner>(EsType, nameof(BdOwner), esBillRow["FOwnerIdNumber"]?.ToString() ?? ""))?.Id ?? 0;
            var whLoc = GetOrCreateWhLoc(esBillRow["FStockLocId"]?.ToString() ?? "", await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FStockId"]?.ToString() ?? ""));

            localDetailObject.WhLocId = whLoc.Id;

            // The base hook runs after all entry fields are set.
            await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
        }
    }
}
