/*
 * Pulls approved sales delivery notices from the external system into local StkOutNotice headers
 * and StkOutNoticeEntry lines through the base out-notice pull pipeline. This subclass chooses the
 * query columns and filters and picks a bill type number from each row's FBillTypeID. Its mapping
 * hooks copy row values and resolved master-data ids into the local objects. The aliases in
 * GetQueryFieldKeys are the keys the hooks and GetBillTypeNumber read, so they must stay in step.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull
{
    /// <summary>
    /// 金蝶云星空拉取销售发货通知：SAL_DELIVERYNOTICE。从供应电子履历同步到本系统出库通知单
    /// </summary>
    [Injection(Named = "K3Cloud:SalDeliverynotice")]
    public class K3CloudSalDeliverynoticePullService : K3CloudStkOutNoticePullService
    {
        public K3CloudSalDeliverynoticePullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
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

        protected override string GetBillTypeNumber(Dictionary<string, object> esBillRow)
        {
            // One specific FBillTypeID value yields JSFHTZD, and every other value yields FHTZD.
            // FBillTypeID is fetched raw in GetQueryFieldKeys for this comparison.
            if (esBillRow["FBillTypeID"].ToString() == "64643aafaa0549")
            {
                // 特定单据类型的发货通知
                return "JSFHTZD";
            }
            else
            {
                return "FHTZD";
            }
        }

        /// <summary>
        /// Header mapping reads the raw FDeliveryDeptID, although its number is also fetched, and
        /// reads FOrderNo and FReceiveAddress as plain text.
        /// </summary>
        protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
        {
            return new List<string>
            {
                "FID AS FID","FBillNo","FCreateDate","FDeliveryOrgID.FNumber AS FDeliveryOrgIDNumber",
                "FNote","FBillTypeID","FEntity_FEntryID AS FEntryID","FEntity_FSeq AS FEntrySeq",
                "FMaterialID.FNumber AS FMaterialIDNumber","FLot.FNumber AS FLot_TEXT","FStockID",
                "FQty","FUnitID.FNumber AS FUnitIDNumber","FOwnerID.FNumber AS FOwnerIDNumber",
                "FOrderNo","FCustomerID.FNumber AS FCustomerIDNumber","FDeliveryDeptID","FDeliveryDeptID.FNumber AS FDeliveryDeptIDNumber",
                "FReceiveAddress"
            };
        }

        protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
        {
            // Base filters come first, then the organization filter on the delivery organization
            // number, then FDocumentStatus must equal C.
            base.BeforeEsQuery(pullSetting, queryBillParam);
            AddOrgQueryBillParam(pullSetting, queryBillParam, "FDeliveryOrgID.FNumber");
            queryBillParam.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));
        }

        protected override async Task OnLocalObjectMapped(StkOutNotice localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
        {
            // Header values are read from the first row only, so esBillRows must hold at least one
            // row.
            var esBillRow = esBillRows[0];
            // 仓库用
            localObject.WarehouseId = (await GetLocalObjectOrPull<BdWarehouse>(EsType, nameof(BdWarehouse), esBillRow["FDeliveryOrgIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
            // 客户
            localObject.CustomerId = (await GetLocalObjectOrPull<BdCustomer>(EsType, nameof(BdCustomer), esBillRow["FCustomerIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
            // 销售部门
            localObject.DepartmentId = (await GetLocalObjectOrPull<BdDepartment>(EsType, nameof(BdDepartment), esBillRow["FDeliveryDeptID"]?.ToString() ?? ""))?.Id ?? 0;
            // Only the date part of FCreateDate is kept; a null value gives DateTime.MinValue.
            localObject.Date = Convert.ToDateTime(esBillRow["FCreateDate"]).Date;
            localObject.EsBillNo = esBillRow["FBillNo"]?.ToString() ?? "";
            localObject.EsId = esBillRow["FID"]?.ToString() ?? "";
            localObject.Memo = esBillRow["FNote"]?.ToString() ?? "";
            // 工作单号
            localObject.WorkBillNo = esBillRow["FOrderNo"]?.ToString() ?? "";
            // 收货地址
            localObject.ReceiveAddress = esBillRow["FReceiveAddress"]?.ToString() ?? "";
            // The base hook runs after the header fields are set.
            await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        }

        protected override async Task OnLocalDetailObjectMapped(StkOutNoticeEntry localDetailObject, Dictionary<string, object> esBillRow)
        {
            // Convert.ToInt32 turns a null sequence into 0 and throws on non-numeric text.
            localDetailObject.Seq = Convert.ToInt32(esBillRow["FEntrySeq"]);
            localDetailObject.EsEntryId = esBillRow["FEntryID"]?.ToString() ?? "";
            localDetailObject.MaterialId = (await GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial), esBillRow["FMaterialIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
            localDetailObject.BatchNo = esBillRow["FLot_TEXT"]?.ToString() ?? "";
            // Production and expiry dates are cleared on every mapping.
            localDetailObject.ProduceDate = null;
            localDetailObject.ExpiryDate = null;
            // There is no 0 fallback here, so an unresolved area leaves WhAreaId null.
            localDetailObject.WhAreaId = (await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FStockID"]?.ToString() ?? ""))?.Id;
            // Convert.ToDecimal turns a null quantity into 0.
            localDetailObject.Qty = Convert.ToDecimal(esBillRow["FQty"]);
            localDetailObject.UnitId = (await GetLocalObjectOrPull<BdUnit>(EsType, nameof(BdUnit), esBillRow["FUnitIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
            localDetailObject.OwnerId = (await GetLocalObjectOrPull<BdOwner>(EsType, nameof(BdOwner), esBillRow["FOwnerIDNumber"]?.ToString() ?? ""))?.Id ?? 0;

            // The base hook runs last, after the line fields are filled.
            await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
        }
    }
}
