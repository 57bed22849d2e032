/*
 * Lists production material return bill lines (form PRD_ReturnMtrl) from K3 Cloud, one row per
 * FEntity entry, and copies one such row onto a BarBarcode. PageAsync builds an aliased field list
 * and chooses between two queries. It either looks rows up by the caller's ComboIds, or applies
 * optional text and date filters with a default sort. It then passes every returned row to
 * FillMadeCountAsync, keyed by header FID and entry FEntryID. NewBarcodeMapping later reads the
 * same aliased keys from a single row, so the field list and the mapping must stay in step.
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
    /// 生产退料单.
    /// </summary>
    [NonController]
    [ApiDescriptionSettings("Erp K3 Cloud", Name = "PrdReturnMtrl", Module = "erp/k3Cloud", Order = 100)]
    [Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
    public class K3CloudPrdReturnMtrlService : K3CloudBaseService<K3CloudPrdReturnMtrlInput>, IDynamicApiController, ITransient, IPrivateDependency
    {
        /// <summary>
        /// Hands the service provider straight to the base service; the class declares no fields of
        /// its own.
        /// </summary>
        public K3CloudPrdReturnMtrlService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// 翻页查询.
        /// </summary>
        /// <param name="input">过滤入参.</param>
        /// <returns>分页列表.</returns>
        public async override Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3CloudPrdReturnMtrlInput input)
        {
            var formId = "PRD_ReturnMtrl";
            // Rows are read back by these AS aliases, so FEntity_FEntryID is looked up later as
            // FEntryID and FUnitID.FNumber as FUnitIDNumber. A Dictionary indexer throws
            // KeyNotFoundException for a missing key, so renaming an alias means changing the
            // matching lookups in FillMadeCountAsync's selectors and in NewBarcodeMapping.
            var fieldKeys = new List<string>()
            {
                // PRD_ReturnMtrl / FEntity
                // 单据内码
                "FID",

                // 分录内码
                "FEntity_FEntryID AS FEntryID",

                // 分录序号
                "FEntity_FSeq AS FEntrySeq",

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

                // 实退数量
                "FQty",

                // 实退数量单位编码
                "FUnitID",

                // 实退数量单位编码
                "FUnitID.FNumber AS FUnitIDNumber",

                // 实退数量单位名称
                "FUnitID.FName AS FUnitIDName",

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

                // 生产日期
                "FProduceDate AS FProduceDate",

                // 有效期至
                "FExpiryDate AS FExpiryDate",

                // 退料组织
                "FStockOrgId",

                // 退料组织编码
                "FStockOrgId.FNumber AS FStockOrgIdNumber",

                // 退料组织名称
                "FStockOrgId.FName AS FStockOrgIdName",
            };

            // Paging comes straight from input.Page and input.PageSize. Filters and Orders are
            // only appended to further down, and only on the non-ComboIds branch.
            var param = new QueryBillParam
            {
                FormId = formId,
                FieldKeys = fieldKeys,
                PageNo = input.Page,
                PageSize = input.PageSize,
            };

            SqlSugarPagedList<Dictionary<string, object>> result;
            // A non-empty ComboIds list wins outright: every filter and the sort below are
            // skipped. For example, two ComboIds plus a BillNo still ignore the BillNo.
            if (input.ComboIds.Count > 0)
            {
                // The raw field names FID and FEntity_FEntryID, not their aliases, name the header
                // and entry key columns for this query.
                result = await this.ComboIdsQuery(param, input.ComboIds, "FID", "FEntity_FEntryID");
            }
            else
            {
                // 条件过滤

                // 单据编号
                if (!string.IsNullOrWhiteSpace(input.BillNo))
                {
                    // Contains matches partial text, so part of a bill number is enough; null,
                    // empty or whitespace-only input adds no filter at all.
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
                    // The two date bounds are inclusive and independent. With only DateEnd set,
                    // the single condition FDate <= DateEnd is sent.
                    param.Filters.Add(new QueryFilter("FDate", QueryType.GreaterThanOrEquals, input.DateBegin));
                }

                // 单据日期结束
                if (input.DateEnd.HasValue)
                {
                    param.Filters.Add(new QueryFilter("FDate", QueryType.LessThanOrEquals, input.DateEnd));
                }

                // 退料组织编码
                if (!string.IsNullOrWhiteSpace(input.StockOrgIdNumber))
                {
                    // This filters on the organization's number, while the next condition filters
                    // on its name; both can be combined.
                    param.Filters.Add(new QueryFilter("FStockOrgId.FNumber", QueryType.Contains, input.StockOrgIdNumber));
                }

                // 退料组织名称
                if (!string.IsNullOrWhiteSpace(input.StockOrgIdName))
                {
                    param.Filters.Add(new QueryFilter("FStockOrgId.FName", QueryType.Contains, input.StockOrgIdName));
                }

                // 排序
                var order = GetOrderBy(input, param.FieldKeys);
                // When GetOrderBy yields null, rows fall back to FID descending, so the paged
                // query always carries one order.
                param.Orders.Add(order ?? new QueryOrder("FID", QueryOrderType.Desc));

                result = await this.PageQuery(param, "FID", "FEntity_FEntryID");
            }

            // This runs after either branch. Null FID or FEntryID values become empty strings, and
            // the form id here is the same value NewBarcodeMapping writes as SourceBillKey.
            await this.FillMadeCountAsync(result.Items, "PRD_ReturnMtrl", u => u["FID"]?.ToString() ?? "", u => u["FEntryID"]?.ToString() ?? "");

            return result;
        }

        /// <summary>
        /// 扫码设置条码数据.
        /// </summary>
        /// <param name="billRow">单据行信息.</param>
        /// <param name="barcode">关联的条码.</param>
        protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
        {
            // The base mapping runs first, so each property assigned below overwrites whatever the
            // base set for it.
            base.NewBarcodeMapping(billRow, barcode);

            barcode.BarcodeType = Lanvirex.Core.Enum.BarcodeType.None;
            barcode.SourceBillKey = "PRD_ReturnMtrl";
            barcode.SourceBillId = billRow["FID"]?.ToString() ?? "";
            barcode.SourceBillEntryId = billRow["FEntryID"]?.ToString() ?? "";
            barcode.SourceBillNo = billRow["FBillNo"]?.ToString() ?? "";
            barcode.SourceBillEntrySeq = billRow["FEntrySeq"]?.ToString() ?? "";
            barcode.MaterialId = billRow["FMaterialId"]?.ToString() ?? "";
            barcode.MaterialNumber = billRow["FMaterialIdNumber"]?.ToString() ?? "";
            barcode.MaterialName = billRow["FMaterialIdName"]?.ToString() ?? "";
            barcode.MaterialShortNumber = "";
            barcode.MaterialSpec = billRow["FMaterialIdSpecification"]?.ToString() ?? "";
            // Convert.ToDecimal turns a null quantity into 0 rather than throwing.
            barcode.Qty = Convert.ToDecimal(billRow["FQty"]);
            barcode.UnitId = billRow["FUnitID"]?.ToString() ?? "";
            barcode.UnitNumber = billRow["FUnitIDNumber"]?.ToString() ?? "";
            barcode.UnitName = billRow["FUnitIDName"]?.ToString() ?? "";
            barcode.BatchNo = billRow["FLot_Text"]?.ToString() ?? "";
            // Convert.ToBoolean maps a null flag to false, so a missing value reads as the feature
            // being off.
            barcode.IsBatchManage = Convert.ToBoolean(billRow["FMaterialIdIsBatchManage"]);
            barcode.IsSnManage = Convert.ToBoolean(billRow["FMaterialIdIsSNManage"]);
            barcode.IsKfPeriod = Convert.ToBoolean(billRow["FMaterialIdIsKFPeriod"]);
            // A null period becomes 0 and a null unit an empty string before CalcExpPeriod
            // combines count and unit into the barcode's period.
            barcode.ExpPeriod = K3CloudClient.CalcExpPeriod(Convert.ToInt32(billRow["FMaterialIdExpPeriod"] ?? 0), billRow["FMaterialIdExpUnit"]?.ToString() ?? "");
            // Convert.ToDateTime is only reached for a non-null value, so a row without a date
            // leaves the barcode date null.
            barcode.ProduceDate = billRow["FProduceDate"] != null ? Convert.ToDateTime(billRow["FProduceDate"]) : null;
            barcode.ExpiryDate = billRow["FExpiryDate"] != null ? Convert.ToDateTime(billRow["FExpiryDate"]) : null;
        }
    }
}
