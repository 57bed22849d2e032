/*
 * Lists purchase order lines (form PUR_PurchaseOrder) from K3 Cloud, one row per FPOOrderEntry
 * entry, and copies a chosen line onto a BarBarcode. PageAsync assembles aliased field keys and
 * then takes one of two paths. It either fetches by the caller's ComboIds, or filters by bill
 * number, material, date range, source bill, supplier and receiving organization under a default
 * sort. The resulting rows go to FillMadeCountAsync under the same form id. NewBarcodeMapping
 * reads the aliased keys from one row and adds supplier data, but it leaves production and expiry
 * dates empty because this field list selects neither.
 */
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud
{
    /// <summary>
    /// 采购订单.
    /// </summary>
    [NonController]
    [ApiDescriptionSettings("Erp K3 Cloud", Name = "PurPurchaseOrder", Module = "erp/k3Cloud", Order = 100)]
    [Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
    public class K3CloudPurPurchaseOrderService : K3CloudBaseService<K3CloudPurPurchaseOrderInput>, IDynamicApiController, ITransient, IPrivateDependency
    {
        /// <summary>
        /// Only forwards the service provider to the base service; no state is kept here.
        /// </summary>
        public K3CloudPurPurchaseOrderService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// 翻页查询.
        /// </summary>
        /// <param name="input">过滤入参.</param>
        /// <returns>分页列表.</returns>
        public async override Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3CloudPurPurchaseOrderInput input)
        {
            var formId = "PUR_PurchaseOrder";
            // These aliases fix the dictionary keys used later: FPOOrderEntry_FEntryID comes back
            // as FEntryID, FPOOrderEntry_FSeq as FEntrySeq. The unit keys are spelled FUnitId,
            // FUnitIdNumber and FUnitIdName, and NewBarcodeMapping must use exactly these
            // spellings because a missing key makes the indexer throw.
            var fieldKeys = new List<string>()
            {
                // PUR_PurchaseOrder / FPOOrderEntry
                // 单据内码
                "FID",

                // 分录内码
                "FPOOrderEntry_FEntryID AS FEntryID",

                // 分录序号
                "FPOOrderEntry_FSeq AS FEntrySeq",

                // 单据编号
                "FBillNo",

                // 单据日期
                "FDate",

                // 物料编码
                "FMaterialId.FMasterId AS FMaterialId",

                // 物料编号
                "FMaterialId.FNumber AS FMaterialIdNumber",

                // 物料名称
                "FMaterialId.FName AS FMaterialIdName",

                // 规格型号
                "FMaterialId.FSpecification AS FMaterialIdSpecification",

                // 数量
                "FQty",

                // 单位
                "FUnitId",

                // 单位
                "FUnitId.FNumber AS FUnitIdNumber",

                // 单位
                "FUnitId.FName AS FUnitIdName",

                // 批号
                "FLot.FNumber AS FLot_Text",

                // 启用批号管理
                "FMaterialId.FIsBatchManage AS FMaterialIdIsBatchManage",

                // 启用保质期管理
                "FMaterialId.FIsKFPeriod AS FMaterialIdIsKFPeriod",

                // 启用序列号管理
                "FMaterialId.FIsSNManage AS FMaterialIdIsSNManage",

                // 保质期
                "FMaterialId.FExpPeriod AS FMaterialIdExpPeriod",

                // 保质期单位
                "FMaterialId.FExpUnit AS FMaterialIdExpUnit",

                // 来源单号
                "FSourceBillNo",

                // 供应商
                "FSupplierId",

                // 供应商编码
                "FSupplierId.FNumber AS FSupplierIdNumber",

                // 供应商名称
                "FSupplierId.FName AS FSupplierIdName",

                // 收货组织
                "FReceiveOrgId",

                // 收货组织编码
                "FReceiveOrgId.FNumber AS FReceiveOrgIdNumber",

                // 收货组织名称
                "FReceiveOrgId.FName AS FReceiveOrgIdName",
            };

            // The page number and size are copied from the input unchanged; filters and sort
            // orders are appended later, and only when no ComboIds are given.
            var param = new QueryBillParam
            {
                FormId = formId,
                FieldKeys = fieldKeys,
                PageNo = input.Page,
                PageSize = input.PageSize,
            };

            SqlSugarPagedList<Dictionary<string, object>> result;
            // When any ComboIds are supplied, the filter inputs and the sort are ignored entirely.
            // For example, a SupplierIdName plus one ComboId queries by the ComboId alone.
            if (input.ComboIds.Count > 0)
            {
                // The header key FID and the unaliased entry key FPOOrderEntry_FEntryID tell the
                // query which columns identify a line.
                result = await this.ComboIdsQuery(param, input.ComboIds, "FID", "FPOOrderEntry_FEntryID");
            }
            else
            {
                // 条件过滤

                // 单据编号
                if (!string.IsNullOrWhiteSpace(input.BillNo))
                {
                    // Each text condition is added only for non-blank input and uses Contains, so
                    // a fragment such as part of a bill number matches.
                    param.Filters.Add(new QueryFilter("FBillNo", QueryType.Contains, input.BillNo));
                }

                // 物料编码
                if (!string.IsNullOrWhiteSpace(input.MaterialIdNumber))
                {
                    param.Filters.Add(new QueryFilter("FMaterialId.FNumber", QueryType.Contains, input.MaterialIdNumber));
                }

                // 物料名称
                if (!string.IsNullOrWhiteSpace(input.MaterialIdName))
                {
                    param.Filters.Add(new QueryFilter("FMaterialId.FName", QueryType.Contains, input.MaterialIdName));
                }

                // 单据日期开始
                if (input.DateBegin.HasValue)
                {
                    // FDate is bounded inclusively on each side that has a value. With both set, a
                    // row passes when DateBegin <= FDate <= DateEnd.
                    param.Filters.Add(new QueryFilter("FDate", QueryType.GreaterThanOrEquals, input.DateBegin));
                }

                // 单据日期结束
                if (input.DateEnd.HasValue)
                {
                    param.Filters.Add(new QueryFilter("FDate", QueryType.LessThanOrEquals, input.DateEnd));
                }

                // 来源单号
                if (!string.IsNullOrWhiteSpace(input.SourceBillNo))
                {
                    // Source bill numbers are matched with Contains against FSourceBillNo, the
                    // same field the list returns.
                    param.Filters.Add(new QueryFilter("FSourceBillNo", QueryType.Contains, input.SourceBillNo));
                }

                // 供应商编码
                if (!string.IsNullOrWhiteSpace(input.SupplierIdNumber))
                {
                    // Supplier number and supplier name are separate conditions. Setting both
                    // requires a row to satisfy each one.
                    param.Filters.Add(new QueryFilter("FSupplierId.FNumber", QueryType.Contains, input.SupplierIdNumber));
                }

                // 供应商名称
                if (!string.IsNullOrWhiteSpace(input.SupplierIdName))
                {
                    param.Filters.Add(new QueryFilter("FSupplierId.FName", QueryType.Contains, input.SupplierIdName));
                }

                // 收货组织编码
                if (!string.IsNullOrWhiteSpace(input.ReceiveOrgIdNumber))
                {
                    // The receiving organization is filtered through FReceiveOrgId, by number here
                    // and by name in the next condition.
                    param.Filters.Add(new QueryFilter("FReceiveOrgId.FNumber", QueryType.Contains, input.ReceiveOrgIdNumber));
                }

                // 收货组织名称
                if (!string.IsNullOrWhiteSpace(input.ReceiveOrgIdName))
                {
                    param.Filters.Add(new QueryFilter("FReceiveOrgId.FName", QueryType.Contains, input.ReceiveOrgIdName));
                }

                // 排序
                var order = GetOrderBy(input, param.FieldKeys);
                // A null result from GetOrderBy means FID descending is used instead, so results
                // are never sent without an order.
                param.Orders.Add(order ?? new QueryOrder("FID", QueryOrderType.Desc));

                // The unaliased entry column is passed here, while rows in the result are later
                // read through the alias FEntryID.
                result = await this.PageQuery(param, "FID", "FPOOrderEntry_FEntryID");
            }

            // Called on the rows from either branch. Null ids are replaced by empty strings, and
            // the form id matches the SourceBillKey stamped in NewBarcodeMapping.
            await this.FillMadeCountAsync(result.Items, "PUR_PurchaseOrder", u => u["FID"]?.ToString() ?? "", u => u["FEntryID"]?.ToString() ?? "");

            return result;
        }

        /// <summary>
        /// 扫码设置条码数据.
        /// </summary>
        /// <param name="billRow">单据行信息.</param>
        /// <param name="barcode">关联的条码.</param>
        protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
        {
            // Runs the base mapping before anything else, so values set below take precedence over
            // any the base set for the same properties.
            base.NewBarcodeMapping(billRow, barcode);

            barcode.BarcodeType = Lanvirex.Core.Enum.BarcodeType.None;
            barcode.SourceBillKey = "PUR_PurchaseOrder";
            barcode.SourceBillId = billRow["FID"]?.ToString() ?? "";
            barcode.SourceBillEntryId = billRow["FEntryID"]?.ToString() ?? "";
            barcode.SourceBillNo = billRow["FBillNo"]?.ToString() ?? "";
            barcode.SourceBillEntrySeq = billRow["FEntrySeq"]?.ToString() ?? "";
            barcode.MaterialId = billRow["FMaterialId"]?.ToString() ?? "";
            barcode.MaterialNumber = billRow["FMaterialIdNumber"]?.ToString() ?? "";
            barcode.MaterialName = billRow["FMaterialIdName"]?.ToString() ?? "";
            barcode.MaterialShortNumber = "";
            barcode.MaterialSpec = billRow["FMaterialIdSpecification"]?.ToString() ?? "";
            // A null FQty converts to 0 instead of raising an error.
            barcode.Qty = Convert.ToDecimal(billRow["FQty"]);
            barcode.UnitId = billRow["FUnitId"]?.ToString() ?? "";
            barcode.UnitNumber = billRow["FUnitIdNumber"]?.ToString() ?? "";
            barcode.UnitName = billRow["FUnitIdName"]?.ToString() ?? "";
            barcode.BatchNo = billRow["FLot_Text"]?.ToString() ?? "";
            barcode.IsBatchManage = Convert.ToBoolean(billRow["FMaterialIdIsBatchManage"]);
            barcode.IsSnManage = Convert.ToBoolean(billRow["FMaterialIdIsSNManage"]);
            barcode.IsKfPeriod = Convert.ToBoolean(billRow["FMaterialIdIsKFPeriod"]);
            // CalcExpPeriod receives 0 when the period is null and an empty string when the unit
            // is null.
            barcode.ExpPeriod = K3CloudClient.CalcExpPeriod(Convert.ToInt32(billRow["FMaterialIdExpPeriod"] ?? 0), billRow["FMaterialIdExpUnit"]?.ToString() ?? "");
            // Both dates are set to null outright, because FProduceDate and FExpiryDate are not in
            // this form's field keys and reading them would throw.
            barcode.ProduceDate = null;
            barcode.ExpiryDate = null;
            // Supplier id, number and name come from the aliased supplier keys, with null values
            // stored as empty strings.
            barcode.SupplierId = billRow["FSupplierId"]?.ToString() ?? "";
            barcode.SupplierNumber = billRow["FSupplierIdNumber"]?.ToString() ?? "";
            barcode.SupplierName = billRow["FSupplierIdName"]?.ToString() ?? "";
        }
    }
}
