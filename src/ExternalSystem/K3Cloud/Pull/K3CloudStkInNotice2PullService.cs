/*
 * Pulls inbound notices from the external system into local StkInNotice headers and
 * StkInNoticeEntry rows, overriding the query shape and field mapping of the
 * K3CloudStkInNoticePullService pipeline. The query is limited to the configured organisation, to
 * FDocumentStatus C and to stock numbers 2D1, 8D1 and STS, with FApproveDate as the time field.
 * Headers are paired with local records through FBillNo and EsBillNo, and entries through FEntryID
 * and EsEntryId. Each mapped header takes its fields from the first row of its group.
 */
namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull
{
    /// <summary>
    /// K3Cloud入库通知单拉取2
    /// </summary>
    [Injection(Named = "K3Cloud:StkInNoticePull")]
    public class K3CloudStkInNotice2PullService : K3CloudStkInNoticePullService
    {
        public K3CloudStkInNotice2PullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
        {
        }

        protected override Task<StkInNoticeEntry> GetExistLocalDetailObject(IList<StkInNoticeEntry> localDetailObjects, Dictionary<string, object> esBillRow)
        {
            // Entries match on EsEntryId against FEntryID, with null read as an empty string; no
            // match returns null.
            return Task.FromResult(localDetailObjects.FirstOrDefault(u => u.EsEntryId == (esBillRow["FEntryID"]?.ToString() ?? "")));
        }

        protected override string GetEsObjectBillNoField()
        {
            return "FBillNo";
        }

        protected override string GetLocalObjectBillNoField()
        {
            // EsBillNo is filled from FBillNo in OnLocalObjectMapped, which keeps the header
            // pairing consistent.
            return nameof(EsBillEntityBase.EsBillNo);
        }

        protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
        {
            return "FBillNo";
        }

        protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
        {
            return new List<string>() { "FApproveDate" };
        }

        protected override string GetBillTypeNumber(Dictionary<string, object> esBillRow)
        {
            // Every row gets RKTZD, and no row field is inspected.
            return "RKTZD";
        }

        /// <summary>
        /// 获取查询字段Keys
        /// </summary>
        /// <param name="pullSetting"></param>
        /// <returns></returns>
        protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
        {
            // Aliases such as FMaterialIdNumber and FOwnerIdNumber are the keys that
            // OnLocalDetailObjectMapped reads, so a change on either side must be made on both.
            return new List<string>()
            {
                "FID AS FID",
                "FBillNo",
                "FCreateDate",
                "FStockOrgId.FNumber AS FStockOrgIdNumber",
                "FEntity_FEntryID AS FEntryID",
                "FEntity_FSEQ AS FEntrySeq",
                "FMaterialId.FNumber AS FMaterialIdNumber",
                "FLot.FNumber AS FLot_TEXT",
                "FStockId",
                "FStockLocId",
                "FQty",
                "FUnitID.FNumber AS FUnitIDNumber",
                "FOwnerId.FNumber AS FOwnerIdNumber",
                "FProduceDate",
                "FExpiryDate"
            };
        }

        protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
        {
            base.BeforeEsQuery(pullSetting, queryBillParam);
            AddOrgQueryBillParam(pullSetting, queryBillParam, "FStockOrgId.FNumber");
            // Only rows whose stock number is in this array pass the StdIn filter added below.
            string[] FStockIds = new string[] { "2D1", "8D1", "STS" };
            // Only documents whose FDocumentStatus equals C are queried.
            queryBillParam.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));
            queryBillParam.Filters.Add(new QueryFilter("FStockId.FNumber", QueryType.StdIn, FStockIds.ToList()));
        }

        protected override async Task OnLocalObjectMapped(StkInNotice localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
        {
            // 父实体仅考虑取第一条数据, 也可以考虑合并多行数据
            var esBillRow = esBillRows.First();

            // The warehouse is resolved from the stock organisation number; an unresolved
            // warehouse gives 0.
            localObject.WarehouseId = (await GetLocalObjectOrPull<BdWarehouse>(EsType, nameof(BdWarehouse), esBillRow["FStockOrgIdNumber"]?.ToString() ?? ""))?.Id ?? 0;

            localObject.CustomerId = default;
            localObject.DepartmentId = default;

            // The time of day is dropped from FCreateDate.
            localObject.Date = Convert.ToDateTime(esBillRow["FCreateDate"]).Date;
            localObject.EsBillNo = esBillRow["FBillNo"]?.ToString() ?? "";
            localObject.EsId = esBillRow["FID"]?.ToString() ?? "";

            // No memo is copied and OnLocalObjectHandleData is not called before the base hook.
            await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        }

        protected override async Task OnLocalDetailObjectMapped(StkInNoticeEntry localDetailObject, Dictionary<string, object> esBillRow)
        {
            // A null FEntrySeq converts to 0.
            localDetailObject.Seq = Convert.ToInt32(esBillRow["FEntrySeq"]);
            localDetailObject.EsEntryId = esBillRow["FEntryID"]?.ToString() ?? "";

            // GetLocalObjectOrPull resolves the material by its external number, and ?? 0 covers
            // an unresolved record.
            localDetailObject.MaterialId = (await GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial), esBillRow["FMaterialIdNumber"]?.ToString() ?? ""))?.Id ?? 0;
            localDetailObject.BatchNo = esBillRow["FLot_TEXT"]?.ToString() ?? "";
            // A null date column leaves the nullable date null instead of being parsed.
            localDetailObject.ProduceDate = esBillRow["FProduceDate"] != null ? Convert.ToDateTime(esBillRow["FProduceDate"]?.ToString() ?? "") : null;
            localDetailObject.ExpiryDate = esBillRow["FExpiryDate"] != null ? Convert.ToDateTime(esBillRow["FExpiryDate"]?.ToString() ?? "") : null;
            // Quantity comes from FQty, and a null value converts to 0.
            localDetailObject.Qty = Convert.ToDecimal(esBillRow["FQty"]);
            localDetailObject.UnitId = (await GetLocalObjectOrPull<BdUnit>(EsType, nameof(BdUnit), esBillRow["FUnitIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
            localDetailObject.OwnerId = (await GetLocalObjectOrPull<BdOwner>(EsType, nameof(BdOwner), esBillRow["FOwnerIdNumber"]?.ToString() ?? ""))?.Id ?? 0;
            var whLoc = GetOrCreateWhLoc(esBillRow["FStockLocId"]?.ToString() ?? "", await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FStockId"]?.ToString() ?? ""));

            // The base hook runs last, after all entry fields are set.
            await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
        }
    }
}
