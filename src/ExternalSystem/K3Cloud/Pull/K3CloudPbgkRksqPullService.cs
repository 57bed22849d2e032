/*
 * Pulls approved other-in-stock request bills from the external system into local StkInNotice
 * headers and StkInNoticeEntry lines, reusing the base in-notice pull pipeline. The base class
 * drives the flow. This subclass supplies the query columns, filters, bill-number and time field
 * names, a fixed bill type number, and the header and line mapping hooks. The aliases defined in
 * GetQueryFieldKeys are the dictionary keys the mapping hooks read back, so the two must change
 * together. Referenced master data is resolved through GetLocalObjectOrPull. An unresolved
 * reference becomes 0, or null for WhAreaId.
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
    /// 金蝶云星空拉取其他入库申请单：PBGKRKSQKWYD。从供应电子履历同步到本系统入库通知单
    /// </summary>
    [Injection(Named = "K3Cloud:PbgkRksq")]
    public class K3CloudPbgkRksqPullService : K3CloudStkInNoticePullService
    {
        public K3CloudPbgkRksqPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
        {
        }

        /// <summary>
        /// Matches an existing local line whose EsEntryId equals the row's FEntityEntryID alias. A
        /// null entry id becomes an empty string, so it would match a local line with an empty
        /// EsEntryId. The result is null when no line matches.
        /// </summary>
        protected override Task<StkInNoticeEntry> GetExistLocalDetailObject(IList<StkInNoticeEntry> localDetailObjects, Dictionary<string, object> esBillRow)
        {
            return Task.FromResult(localDetailObjects.FirstOrDefault(u => u.EsEntryId == (esBillRow["FEntityEntryID"]?.ToString() ?? "")));
        }

        /// <summary>
        /// Names the external bill number column; OnLocalObjectMapped copies it into the local
        /// EsBillNo property named just below.
        /// </summary>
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

        /// <summary>
        /// Only FApproveDate is given as the time field, while the header Date below comes from
        /// FCreateDate instead.
        /// </summary>
        protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
        {
            return new List<string> { "FApproveDate" };
        }

        /// <summary>
        /// Every row gets the same bill type number, whatever its content.
        /// </summary>
        protected override string GetBillTypeNumber(Dictionary<string, object> esBillRow)
        {
            return "QTRKSQ";
        }

        /// <summary>
        /// In each "X AS Y" entry, Y is the key the mapping hooks index rows by, so renaming an
        /// alias here means changing the matching dictionary key. FDeptId is fetched both raw and
        /// as a number, and the header mapping reads the raw one.
        /// </summary>
        protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
        {
            return new List<string>
            {
                "FID AS FID","FBillNo","FCreateDate","FStockOrgIdEntry.FNumber AS FStockOrgIdEntryNumber","FNote",
                "FEntity_FEntryID AS FEntityEntryID","FEntity_FSEQ AS FEntitySEQ","FMaterialId.FNumber AS FMaterialIdNumber",
                "FLot.FNumber AS FLot_TEXT","FStockID","FQty","FUnitID.FNumber AS FUnitIDNumber","FOwnerID.FNumber AS FOwnerIDNumber", "FDeptId","FDeptId.FNumber AS FDeptIdNumber", "F_PBGK_Base.FNumber AS F_PBGK_BaseNumber", "F_PBGK_Combo","FCustId.FNumber AS FCustIdNumber"
            };
        }

        /// <summary>
        /// Base filters come first, then the organization filter on the line-level stock
        /// organization number. Then two fixed conditions are appended: FDocumentStatus must equal
        /// C, and F_PBGK_Combo must not equal 6.
        /// </summary>
        protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
        {
            base.BeforeEsQuery(pullSetting, queryBillParam);
            AddOrgQueryBillParam(pullSetting, queryBillParam, "FStockOrgIdEntry.FNumber");
            queryBillParam.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));
            queryBillParam.Filters.Add(new QueryFilter("F_PBGK_Combo", QueryType.NotEquals, "6"));
        }

        protected override async Task OnLocalObjectMapped(StkInNotice localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
        {
            // Header values are read from the first row only, so esBillRows must hold at least one
            // row; header columns repeated on later rows are ignored.
            var esBillRow = esBillRows[0];
            // 仓库用：FStockOrgId 所属库存组织
            localObject.WarehouseId = (await GetLocalObjectOrPull<BdWarehouse>(EsType, nameof(BdWarehouse), esBillRow["FStockOrgIdEntryNumber"]?.ToString() ?? ""))?.Id ?? 0;
            // 其他客户
            localObject.CustomerId = (await GetLocalObjectOrPull<BdCustomer>(EsType, nameof(BdCustomer), esBillRow["F_PBGK_BaseNumber"]?.ToString() ?? ""))?.Id ?? 0;
            // 申请部门
            localObject.DepartmentId = (await GetLocalObjectOrPull<BdDepartment>(EsType, nameof(BdDepartment), esBillRow["FDeptId"]?.ToString() ?? ""))?.Id ?? 0;
            // Only the date part is kept. Convert.ToDateTime gives DateTime.MinValue for a null
            // value and throws on text it cannot parse.
            localObject.Date = Convert.ToDateTime(esBillRow["FCreateDate"]).Date;
            localObject.EsBillNo = esBillRow["FBillNo"]?.ToString() ?? "";
            localObject.EsId = esBillRow["FID"]?.ToString() ?? "";
            localObject.Memo = esBillRow["FNote"]?.ToString() ?? "";
            // The supplier is looked up from the FCustIdNumber column; an unresolved lookup leaves
            // SupplierId at 0.
            localObject.SupplierId = (await GetLocalObjectOrPull<BdSupplier>(EsType, nameof(BdSupplier), esBillRow["FCustIdNumber"]?.ToString() ?? ""))?.Id ?? 0;
            // 入库类型
            localObject.InStockType = esBillRow["F_PBGK_Combo"]?.ToString() ?? "";

            // The base hook runs after this class has set its header fields.
            await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        }

        protected override async Task OnLocalDetailObjectMapped(StkInNoticeEntry localDetailObject, Dictionary<string, object> esBillRow)
        {
            // Convert.ToInt32 turns a null sequence into 0 and throws on non-numeric text.
            localDetailObject.Seq = Convert.ToInt32(esBillRow["FEntitySEQ"]);
            localDetailObject.EsEntryId = esBillRow["FEntityEntryID"]?.ToString() ?? "";
            // 存货
            localDetailObject.MaterialId = (await GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial), esBillRow["FMaterialIdNumber"]?.ToString() ?? ""))?.Id ?? 0;
            // 批号
            localDetailObject.BatchNo = esBillRow["FLot_TEXT"]?.ToString() ?? "";
            // Production and expiry dates are cleared every time a line is mapped.
            localDetailObject.ProduceDate = null;
            localDetailObject.ExpiryDate = null;
            // 仓位
            localDetailObject.WhAreaId = (await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FStockID"]?.ToString() ?? ""))?.Id;
            // 数量
            localDetailObject.Qty = Convert.ToDecimal(esBillRow["FQty"]);
            // 单位
            localDetailObject.UnitId = (await GetLocalObjectOrPull<BdUnit>(EsType, nameof(BdUnit), esBillRow["FUnitIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
            // 货权组织
            localDetailObject.OwnerId = (await GetLocalObjectOrPull<BdOwner>(EsType, nameof(BdOwner), esBillRow["FOwnerIDNumber"]?.ToString() ?? ""))?.Id ?? 0;

            // The base hook runs last, after this class has filled the line fields.
            await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
        }
    }
}
