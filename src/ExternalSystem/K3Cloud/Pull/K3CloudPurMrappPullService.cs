/*
 * Pulls approved material request bills from the external system into local StkOutNotice headers
 * and StkOutNoticeEntry lines through the base out-notice pull pipeline. Besides the query setup
 * and mapping hooks, it adds an AfterEsQuery step. That step runs a second query on
 * PUR_PurchaseOrder and writes each linked order's bill number into the row's FOrderBillNo column.
 * OnLocalObjectMapped reads that column, so the rows it maps carry the order number only where the
 * extra step found a matching order. Referenced master data goes through GetLocalObjectOrPull.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull
{
    /// <summary>
    /// 金蝶云星空拉取物料申请单：PUR_MRAPP。从供应电子履历同步到本系统生产领用单
    /// </summary>
    [Injection(Named = "K3Cloud:PurMrapp")]
    public class K3CloudPurMrappPullService : K3CloudStkOutNoticePullService
    {
        public K3CloudPurMrappPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
        {
        }

        /// <summary>
        /// Matches an existing local line by EsEntryId against the FEntryID alias, with null
        /// treated as an empty string.
        /// </summary>
        protected override Task<StkOutNoticeEntry> GetExistLocalDetailObject(IList<StkOutNoticeEntry> localDetailObjects, Dictionary<string, object> esBillRow)
        {
            return Task.FromResult(localDetailObjects.FirstOrDefault(u => u.EsEntryId == (esBillRow["FEntryID"]?.ToString() ?? "")));
        }

        protected override string GetEsObjectBillNoField()
        {
            return "FBillNo";
        }

        protected override string GetLocalObjectBillNoField()
        {
            return "EsBillNo";
        }

        protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
        {
            return "FBillNo";
        }

        protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
        {
            return new List<string> { "FApproveDate" };
        }

        /// <summary>
        /// Every row gets the fixed bill type number TLSQ.
        /// </summary>
        protected override string GetBillTypeNumber(Dictionary<string, object> esBillRow)
        {
            return "TLSQ";
        }

        /// <summary>
        /// "'' AS FOrderBillNo" makes the server return an empty constant column, so every row
        /// already has the FOrderBillNo key for AfterEsQuery to overwrite and for mapping to index.
        /// The FEntity_Link aliases carry the source bill id and source entry id of each line.
        /// </summary>
        protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
        {
            return new List<string>
            {
                "FID AS FID","FBillNo","FDate","FAPPDEPTID","FStockId.FNumber AS FStockIdNumber","FStockId","FSTOCKLOCID","FEntity_FEntryID AS FEntryID",
                "FEntity_FSEQ AS FEntrySeq","FMATERIALID.FNumber AS FMaterialIdNumber","FLot.FNumber AS FLot_TEXT","FMRAPPQTY","FUNITID.FNumber AS FUNITIDNumber","FSUPPLIERID.FNumber AS FSUPPLIERIDNumber",
                "FAPPROVEPRICE_F","FBILLAMOUNT","FAPPORGID.FNumber AS FAPPORGIDNumber","FPURCHASEORGID.FNumber AS FPURCHASEORGIDNumber", "FEntity_Link_FSBillID AS FOrderId","FEntity_Link_FSID AS FOrderEntryId","'' AS FOrderBillNo"
            };
        }

        /// <summary>
        /// Base filters come first, then the organization filter on the applying organization
        /// number, then FDocumentStatus must equal C.
        /// </summary>
        protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
        {
            base.BeforeEsQuery(pullSetting, queryBillParam);
            AddOrgQueryBillParam(pullSetting, queryBillParam, "FAPPORGID.FNumber");
            queryBillParam.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));
        }

        protected override void AfterEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam, List<Dictionary<string, object>> result)
        {
            // Base post-processing runs before the order numbers are filled in.
            base.AfterEsQuery(pullSetting, queryBillParam, result);

            // 手动查询采购订单的NO

            var orderIds = result.Select(u => u["FOrderId"]?.ToString() ?? "").Distinct().ToList();
            // A null FOrderId becomes "", so orderIds has at least one entry whenever result has a
            // row; this check only skips the lookup for an empty result. For example, FOrderId
            // values "100", "100" and null give ["100", ""].
            if (orderIds.Count > 0)
            {
                // The call is waited on synchronously. It fetches FID, FBillNo and the order entry
                // id for every order whose FID is in orderIds.
                var esOrderObjects = K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
                {
                    FormId = "PUR_PurchaseOrder"
                    ,
                    FieldKeys = new List<string>
                    {
                        "FID"
                        ,"FBillNo"
                        ,"FPOOrderEntry_FEntryID"
                    }
                    ,
                    Filters = new List<QueryFilter>
                    {
                        new QueryFilter("FID",QueryType.StdIn,orderIds)
                    }
                }).GetAwaiter().GetResult();

                // The order query returns one row per order entry, so several rows can share an
                // FID. FirstOrDefault takes the first, and any of them carries the same FBillNo.
                // Rows with no matching order keep the empty placeholder.
                foreach (var item in result)
                {
                    var esOrderRow = esOrderObjects.FirstOrDefault(u => (u["FID"]?.ToString() ?? "") == (item["FOrderId"]?.ToString() ?? ""));
                    if (esOrderRow != null)
                    {
                        item["FOrderBillNo"] = esOrderRow["FBillNo"];
                    }
                }
            }
        }

        protected override async Task OnLocalObjectMapped(StkOutNotice localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
        {
            // Header values are read from the first row only, so esBillRows must not be empty.
            var esBillRow = esBillRows[0];
            // 仓库用
            localObject.WarehouseId = (await GetLocalObjectOrPull<BdWarehouse>(EsType, nameof(BdWarehouse), esBillRow["FPURCHASEORGIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
            // 供应商
            localObject.SupplierId = (await GetLocalObjectOrPull<BdSupplier>(EsType, nameof(BdSupplier), esBillRow["FSUPPLIERIDNumber"]?.ToString() ?? ""))?.Id;
            // 申请部门
            localObject.DepartmentId = (await GetLocalObjectOrPull<BdDepartment>(EsType, nameof(BdDepartment), esBillRow["FAPPDEPTID"]?.ToString() ?? ""))?.Id;

            // FDate is stored with its time part, unlike the pulls that truncate to .Date.
            localObject.Date = Convert.ToDateTime(esBillRow["FDate"]);
            localObject.EsBillNo = esBillRow["FBillNo"]?.ToString() ?? "";
            localObject.EsId = esBillRow["FID"]?.ToString() ?? "";
            // Memo is reset to null on every mapping.
            localObject.Memo = null;

            // The linked purchase order id and number come from the link column and from the
            // number filled in by AfterEsQuery.
            localObject.PurOrderBillId = esBillRow["FOrderId"]?.ToString() ?? "";
            localObject.PurOrderBillNo = esBillRow["FOrderBillNo"]?.ToString() ?? "";

            await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        }

        protected override async Task OnLocalDetailObjectMapped(StkOutNoticeEntry localDetailObject, Dictionary<string, object> esBillRow)
        {
            // The base hook runs first here, so the assignments below replace any values it sets
            // on these fields.
            await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);

            // Convert.ToInt32 turns null into 0 and throws on non-numeric text.
            localDetailObject.Seq = Convert.ToInt32(esBillRow["FEntrySeq"]);
            localDetailObject.EsEntryId = esBillRow["FEntryID"]?.ToString() ?? "";
            // 存货
            localDetailObject.MaterialId = (await GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial), esBillRow["FMaterialIdNumber"]?.ToString() ?? ""))?.Id ?? 0;
            // 批号
            localDetailObject.BatchNo = esBillRow["FLot_TEXT"]?.ToString() ?? "";
            // Production and expiry dates are cleared on every mapping.
            localDetailObject.ProduceDate = null;
            localDetailObject.ExpiryDate = null;
            // 仓库
            localDetailObject.WhAreaId = (await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FStockId"]?.ToString() ?? ""))?.Id;
            // 数量
            localDetailObject.Qty = Convert.ToDecimal(esBillRow["FMRAPPQTY"]);
            // 单价
            localDetailObject.Price = Convert.ToDecimal(esBillRow["FAPPROVEPRICE_F"]);
            // 总金额
            localDetailObject.TotalPrice = Convert.ToDecimal(esBillRow["FBILLAMOUNT"]);
            //单位
            localDetailObject.UnitId = (await GetLocalObjectOrPull<BdUnit>(EsType, nameof(BdUnit), esBillRow["FUNITIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
            // 货权组织
            localDetailObject.OwnerId = (await GetLocalObjectOrPull<BdOwner>(EsType, nameof(BdOwner), esBillRow["FAPPORGIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
            // 仓位
            var fStockLocIdStr = esBillRow["FSTOCKLOCID"]?.ToString() ?? "";
            // The area is resolved again from the same FStockId so that the location is found or
            // created under it.
            var whArea = await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FStockId"]?.ToString() ?? "");
            var whLoc = GetOrCreateWhLoc(fStockLocIdStr, whArea);
            // WhLocId stays null when no location is returned.
            localDetailObject.WhLocId = whLoc?.Id;

            // This is the purchase order entry id from the link column, matching the header's
            // PurOrderBillId.
            localDetailObject.PurOrderBillEntryId = esBillRow["FOrderEntryId"]?.ToString() ?? "";
        }
    }
}
