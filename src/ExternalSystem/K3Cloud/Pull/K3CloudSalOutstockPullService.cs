/*
 * Pulls sales outbound documents from the external system into local StkOutStock headers and
 * StkOutStockEntry rows, reusing the K3CloudStkOutStockPullService pipeline and overriding only
 * the query shape and the field mapping. GetQueryFieldKeys picks the columns and their aliases.
 * BeforeEsQuery narrows the query by organisation and document status. The mapping hooks then read
 * those aliases back out of each row dictionary. Headers are paired with local records through
 * FBillNo and EsBillNo, and entries through FEntryID and EsEntryId. The header hook maps from the
 * first row of its group, the detail hook maps each row, and both end by calling the base hook.
 */
namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull
{
    /// <summary>
    /// K3Cloud销售出库拉取
    /// </summary>
    [Injection(Named = "K3Cloud:SalOutstock")]
    public class K3CloudSalOutstockPullService : K3CloudStkOutStockPullService
    {
        public K3CloudSalOutstockPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
        {
        }

        /// <summary>
        /// Compares EsEntryId with the FEntryID alias, treating a null FEntryID as an empty string;
        /// with no match the result is null, so the row has no existing local entry.
        /// </summary>
        protected override Task<StkOutStockEntry> GetExistLocalDetailObject(IList<StkOutStockEntry> localDetailObjects, Dictionary<string, object> esBillRow)
        {
            return Task.FromResult(localDetailObjects.FirstOrDefault(u => u.EsEntryId == (esBillRow["FEntryID"]?.ToString() ?? "")));
        }

        protected override string GetEsObjectBillNoField()
        {
            return "FBillNo";
        }

        protected override string GetLocalObjectBillNoField()
        {
            // EsBillNo is the local field that OnLocalObjectMapped fills from FBillNo, so both
            // sides of the header match carry the same value.
            return nameof(EsBillEntityBase.EsBillNo);
        }

        protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
        {
            return "FBillNo";
        }

        protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
        {
            // FApproveDate is the only time field offered to the base; creation date is not used
            // for the query.
            return new List<string>() { "FApproveDate" };
        }

        protected override string GetBillTypeNumber(Dictionary<string, object> esBillRow)
        {
            // FBussinessType——Enum/业务类型, Enum returned as a String (returns the EnumValue)
            if ((esBillRow["FBussinessType"]).ToString() == "CONSIGNMENT")
            {
                // FBussinessType is compared as the enum's string value, so only CONSIGNMENT
                // yields this bill type; any other value falls through to FHTZD.
                return "JSFHTZD";
            }
            return "FHTZD";
        }

        /// <summary>
        /// 获取查询字段Keys
        /// </summary>
        /// <param name="pullSetting"></param>
        /// <returns></returns>
        protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
        {
            // An entry of the form "X AS Y" sets the dictionary key the hooks read, e.g.
            // FMaterialID.FNumber is read back as FMaterialIDNumber, while unaliased fields such
            // as FStockID keep their own name. Changing an alias here needs the same change in the
            // mapping hooks.
            return new List<string>()
            {
                "FID AS FID",
                "FBillNo",
                "FCreateDate",
                "FStockOrgId.FNumber AS FStockOrgIdNumber",
                "FNote",
                "FEntity_FENTRYID AS FEntryID",
                "FEntity_FSeq AS FEntrySeq",
                "FMaterialID.FNumber AS FMaterialIDNumber",
                "FLot.FNumber AS FLot_TEXT",
                "FStockID",
                "FStockLocId",
                "FBussinessType",
                "FRealQty",
                "FUnitID.FNumber AS FUnitIDNumber",
                "FOwnerID.FNumber AS FOwnerIDNumber",
                "FProduceDate",
                "FExpiryDate"
            };
        }

        protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
        {
            // Base filters go in first, then the organisation filter on FStockOrgId.FNumber, then
            // a filter keeping only documents whose FDocumentStatus equals C.
            base.BeforeEsQuery(pullSetting, queryBillParam);
            AddOrgQueryBillParam(pullSetting, queryBillParam, "FStockOrgId.FNumber");
            queryBillParam.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));
        }

        protected override async Task OnLocalObjectMapped(StkOutStock localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
        {
            // 父实体仅考虑取第一条数据, 也可以考虑合并多行数据
            var esBillRow = esBillRows.First();

            // The warehouse is resolved from the stock organisation number, not from the row's
            // stock field; if nothing resolves, WarehouseId becomes 0.
            localObject.WarehouseId = (await GetLocalObjectOrPull<BdWarehouse>(EsType, nameof(BdWarehouse), esBillRow["FStockOrgIdNumber"]?.ToString() ?? ""))?.Id ?? 0;

            // Customer and department are reset on every mapping, including updates of existing
            // headers.
            localObject.CustomerId = default;
            localObject.DepartmentId = default;

            // Only the date part of FCreateDate is kept, so a time of 14:30 on a day becomes
            // midnight of that day.
            localObject.Date = Convert.ToDateTime(esBillRow["FCreateDate"]).Date;
            localObject.EsBillNo = esBillRow["FBillNo"]?.ToString() ?? "";
            localObject.EsId = esBillRow["FID"]?.ToString() ?? "";
            localObject.Memo = esBillRow["FNote"]?.ToString() ?? "";

            // OnLocalObjectHandleData runs once all header fields are set and before the base
            // hook.
            OnLocalObjectHandleData(localObject);
            await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        }

        protected override async Task OnLocalDetailObjectMapped(StkOutStockEntry localDetailObject, Dictionary<string, object> esBillRow)
        {
            // Convert.ToInt32 turns a null FEntrySeq into 0.
            localDetailObject.Seq = Convert.ToInt32(esBillRow["FEntrySeq"]);
            localDetailObject.EsEntryId = esBillRow["FEntryID"]?.ToString() ?? "";

            // Each id follows one pattern: the row's external number is resolved through
            // GetLocalObjectOrPull, and an unresolved record yields 0 through ?? 0.
            localDetailObject.MaterialId = (await GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial), esBillRow["FMaterialIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
            localDetailObject.BatchNo = esBillRow["FLot_TEXT"]?.ToString() ?? "";
            // A date is parsed only when the column is non-null; otherwise the nullable date is
            // set to null.
            localDetailObject.ProduceDate = esBillRow["FProduceDate"] != null ? Convert.ToDateTime(esBillRow["FProduceDate"]?.ToString() ?? "") : null;
            localDetailObject.ExpiryDate = esBillRow["FExpiryDate"] != null ? Convert.ToDateTime(esBillRow["FExpiryDate"]?.ToString() ?? "") : null;
            // SrcWhAreaId has no ?? 0 fallback, so an unresolved area leaves it null rather than
            // 0.
            localDetailObject.SrcWhAreaId = (await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FStockID"]?.ToString() ?? ""))?.Id;
            localDetailObject.Qty = Convert.ToDecimal(esBillRow["FRealQty"]);
            localDetailObject.UnitId = (await GetLocalObjectOrPull<BdUnit>(EsType, nameof(BdUnit), esBillRow["FUnitIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
            localDetailObject.OwnerId = (await GetLocalObjectOrPull<BdOwner>(EsType, nameof(BdOwner), esBillRow["FOwnerIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
            localDetailObject.DestWhAreaId = (await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FStockId"]?.ToString() ?? ""))?.Id ?? 0;
            // The location is resolved against the area found from FStockId, and its id goes to
            // DestWhLocId, or 0 when the result is null.
            var whLoc = GetOrCreateWhLoc(esBillRow["FStockLocId"]?.ToString() ?? "", await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FStockId"]?.ToString() ?? ""));
            localDetailObject.DestWhLocId = whLoc?.Id ?? 0;

            // The base hook runs after every entry field has been set.
            await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
        }
    }
}
