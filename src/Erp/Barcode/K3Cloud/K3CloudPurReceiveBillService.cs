/*
 * Lists purchase receive bill lines (form PUR_ReceiveBill) from K3 Cloud, one row per
 * FDetailEntity entry, and copies a selected row onto a BarBarcode. PageAsync collects aliased
 * field keys and then chooses a path. It either queries by ComboIds, or narrows by bill number,
 * material, date range, source bill, supplier and stock organization with a default sort. Every
 * returned row then goes through FillMadeCountAsync under the same form id. NewBarcodeMapping
 * reads the aliased keys back from one row; it takes the actually received quantity and the row's
 * own production and expiry dates, along with supplier data.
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
    /// 到货单.
    /// </summary>
    [NonController]
    [ApiDescriptionSettings("Erp K3 Cloud", Name = "PurReceiveBill", Module = "erp/k3Cloud", Order = 100)]
    [Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
    public class K3CloudPurReceiveBillService : K3CloudBaseService<K3CloudPurReceiveBillInput>, IDynamicApiController, ITransient, IPrivateDependency
    {
        /// <summary>
        /// Passes the service provider to the base service and does nothing else.
        /// </summary>
        public K3CloudPurReceiveBillService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// 翻页查询.
        /// </summary>
        /// <param name="input">过滤入参.</param>
        /// <returns>分页列表.</returns>
        public async override Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3CloudPurReceiveBillInput input)
        {
            var formId = "PUR_ReceiveBill";
            // Each alias becomes a row key read later: FDetailEntity_FEntryID as FEntryID,
            // FDetailEntity_FSeq as FEntrySeq. Quantity is FActReceiveQty rather than FQty, and
            // NewBarcodeMapping reads that name. Unlike the purchase order list, FProduceDate and
            // FExpiryDate are selected here without aliases, so the mapping can read them under
            // their own names.
            var fieldKeys = new List<string>()
            {
                // PUR_ReceiveBill / FDetailEntity
                // 单据内码
                "FID",

                // 分录内码
                "FDetailEntity_FEntryID AS FEntryID",

                // 分录序号
                "FDetailEntity_FSeq AS FEntrySeq",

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

                // 实收数量
                "FActReceiveQty",

                // 实收单位
                "FUnitId",

                // 实收单位
                "FUnitId.FNumber AS FUnitIdNumber",

                // 实收单位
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

                // 源单单号
                "FSrcBillNo",

                // 供应商
                "FSupplierId",

                // 供应商编码
                "FSupplierId.FNumber AS FSupplierIdNumber",

                // 供应商名称
                "FSupplierId.FName AS FSupplierIdName",

                // 生产日期
                "FProduceDate",

                // 有效期至
                "FExpiryDate",

                // 收货组织
                "FStockOrgId",

                // 收货组织编码
                "FStockOrgId.FNumber AS FStockOrgIdNumber",

                // 收货组织名称
                "FStockOrgId.FName AS FStockOrgIdName",
            };

            // Page and page size come from the input. Filter and sort lists are filled in only on
            // the branch without ComboIds.
            var param = new QueryBillParam
            {
                FormId = formId,
                FieldKeys = fieldKeys,
                PageNo = input.Page,
                PageSize = input.PageSize,
            };

            SqlSugarPagedList<Dictionary<string, object>> result;
            // A non-empty ComboIds list bypasses every filter and the sort. For instance,
            // DateBegin set together with three ComboIds still queries by the ComboIds alone.
            if (input.ComboIds.Count > 0)
            {
                // FID and the raw entry column FDetailEntity_FEntryID are given as the key
                // columns; the alias FEntryID is only used when reading rows back.
                result = await this.ComboIdsQuery(param, input.ComboIds, "FID", "FDetailEntity_FEntryID");
            }
            else
            {
                // 条件过滤

                // 单据编号
                if (!string.IsNullOrWhiteSpace(input.BillNo))
                {
                    // Text conditions are skipped for blank input and otherwise use Contains, so a
                    // partial bill number still matches.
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
                    // The lower date bound is inclusive; together with the upper bound below, a
                    // row passes when DateBegin <= FDate <= DateEnd, and either side can be left
                    // open.
                    param.Filters.Add(new QueryFilter("FDate", QueryType.GreaterThanOrEquals, input.DateBegin));
                }

                // 单据日期结束
                if (input.DateEnd.HasValue)
                {
                    param.Filters.Add(new QueryFilter("FDate", QueryType.LessThanOrEquals, input.DateEnd));
                }

                // 源单单号
                if (!string.IsNullOrWhiteSpace(input.SourceBillNo))
                {
                    // The input is called SourceBillNo, but the form's field is FSrcBillNo, which
                    // is what the filter names.
                    param.Filters.Add(new QueryFilter("FSrcBillNo", QueryType.Contains, input.SourceBillNo));
                }

                // 供应商编码
                if (!string.IsNullOrWhiteSpace(input.SupplierIdNumber))
                {
                    // Supplier number and name are independent Contains conditions; supplying both
                    // requires a row to match each.
                    param.Filters.Add(new QueryFilter("FSupplierId.FNumber", QueryType.Contains, input.SupplierIdNumber));
                }

                // 供应商名称
                if (!string.IsNullOrWhiteSpace(input.SupplierIdName))
                {
                    param.Filters.Add(new QueryFilter("FSupplierId.FName", QueryType.Contains, input.SupplierIdName));
                }

                // 收货组织编码
                if (!string.IsNullOrWhiteSpace(input.StockOrgIdNumber))
                {
                    // The receiving organization is filtered through FStockOrgId, the same field
                    // listed above under its organization number and name aliases.
                    param.Filters.Add(new QueryFilter("FStockOrgId.FNumber", QueryType.Contains, input.StockOrgIdNumber));
                }

                // 收货组织名称
                if (!string.IsNullOrWhiteSpace(input.StockOrgIdName))
                {
                    param.Filters.Add(new QueryFilter("FStockOrgId.FName", QueryType.Contains, input.StockOrgIdName));
                }

                // 排序
                var order = GetOrderBy(input, param.FieldKeys);
                // If GetOrderBy gives null, rows are ordered by FID descending, so the paged query
                // always carries an order.
                param.Orders.Add(order ?? new QueryOrder("FID", QueryOrderType.Desc));

                // PageQuery is reached only when ComboIds is empty, with the filters and single
                // order gathered above.
                result = await this.PageQuery(param, "FID", "FDetailEntity_FEntryID");
            }

            // Applies to rows from either branch. Null ids are read as empty strings, and the form
            // id equals the SourceBillKey written by NewBarcodeMapping.
            await this.FillMadeCountAsync(result.Items, "PUR_ReceiveBill", u => u["FID"]?.ToString() ?? "", u => u["FEntryID"]?.ToString() ?? "");

            return result;
        }

        /// <summary>
        /// 扫码设置条码数据.
        /// </summary>
        /// <param name="billRow">单据行信息.</param>
        /// <param name="barcode">关联的条码.</param>
        protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
        {
            // The base mapping runs first; every assignment below replaces whatever it put in the
            // same property.
            base.NewBarcodeMapping(billRow, barcode);

            barcode.BarcodeType = Lanvirex.Core.Enum.BarcodeType.None;
            barcode.SourceBillKey = "PUR_ReceiveBill";
            barcode.SourceBillId = billRow["FID"]?.ToString() ?? "";
            barcode.SourceBillEntryId = billRow["FEntryID"]?.ToString() ?? "";
            barcode.SourceBillNo = billRow["FBillNo"]?.ToString() ?? "";
            barcode.SourceBillEntrySeq = billRow["FEntrySeq"]?.ToString() ?? "";
            barcode.MaterialId = billRow["FMaterialId"]?.ToString() ?? "";
            barcode.MaterialNumber = billRow["FMaterialIdNumber"]?.ToString() ?? "";
            barcode.MaterialName = billRow["FMaterialIdName"]?.ToString() ?? "";
            barcode.MaterialShortNumber = "";
            barcode.MaterialSpec = billRow["FMaterialIdSpecification"]?.ToString() ?? "";
            // The barcode quantity is the actually received quantity, and a null value becomes 0
            // via Convert.ToDecimal.
            barcode.Qty = Convert.ToDecimal(billRow["FActReceiveQty"]);
            barcode.UnitId = billRow["FUnitId"]?.ToString() ?? "";
            barcode.UnitNumber = billRow["FUnitIdNumber"]?.ToString() ?? "";
            barcode.UnitName = billRow["FUnitIdName"]?.ToString() ?? "";
            barcode.BatchNo = billRow["FLot_Text"]?.ToString() ?? "";
            // Each management flag converts null to false.
            barcode.IsBatchManage = Convert.ToBoolean(billRow["FMaterialIdIsBatchManage"]);
            barcode.IsSnManage = Convert.ToBoolean(billRow["FMaterialIdIsSNManage"]);
            barcode.IsKfPeriod = Convert.ToBoolean(billRow["FMaterialIdIsKFPeriod"]);
            // Null period and unit are replaced by 0 and an empty string before CalcExpPeriod
            // combines them.
            barcode.ExpPeriod = K3CloudClient.CalcExpPeriod(Convert.ToInt32(billRow["FMaterialIdExpPeriod"] ?? 0), billRow["FMaterialIdExpUnit"]?.ToString() ?? "");
            // Each date is converted only when present, otherwise the barcode keeps null; this
            // relies on FProduceDate and FExpiryDate being in the field keys.
            barcode.ProduceDate = billRow["FProduceDate"] != null ? Convert.ToDateTime(billRow["FProduceDate"]) : null;
            barcode.ExpiryDate = billRow["FExpiryDate"] != null ? Convert.ToDateTime(billRow["FExpiryDate"]) : null;
            // Supplier values come from the aliased supplier keys, with null stored as an empty
            // string.
            barcode.SupplierId = billRow["FSupplierId"]?.ToString() ?? "";
            barcode.SupplierNumber = billRow["FSupplierIdNumber"]?.ToString() ?? "";
            barcode.SupplierName = billRow["FSupplierIdName"]?.ToString() ?? "";
        }
    }
}
