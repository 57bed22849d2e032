/*
 * Lists sales delivery notice entries from K3 Cloud as barcode sources and turns a chosen entry
 * row into a barcode record. PageAsync builds one query from a fixed field list, the optional
 * search filters, a per-user org filter and two status filters. It then pages the results, adds
 * made counts and customer project numbers from the customer material mapping, and gives every row
 * a MinPackRatio. NewBarcodeMapping later reads the same row dictionaries by the aliases declared
 * in that field list, so a renamed alias must be renamed in both places.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.FriendlyException;
using Magicodes.IE.Core;
using MapsterMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.Dto;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud
{
    /// <summary>
    /// 发货通知单转销售出库条码（K3Cloud）
    /// </summary>
    [ApiDescriptionSettings("Erp K3 Cloud", Name = "PackageSalDeliveryNoticeToHnOut", Module = "erp/k3Cloud", Order = 100)]
    public class PackageK3CloudSalDeliveryNoticeToHnOutService : PackageK3CloudSalDeliveryNoticeBase
    {
        /// <summary>
        /// All dependencies come from the base class, which receives the service provider
        /// unchanged.
        /// </summary>
        public PackageK3CloudSalDeliveryNoticeToHnOutService(IServiceProvider serviceProvider) : base(serviceProvider)
        {

        }

        /// <summary>
        /// 条码来源单据分页查询
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3CloudSalDeliveryNoticeInput input)
        {
            // Each "AS" alias becomes the dictionary key of the returned row. FQty is fetched
            // twice, as FQty and SourceQty, so a new barcode starts with both quantities equal.
            var queryParam = new QueryBillParam
            {
                FormId = "SAL_DELIVERYNOTICE",
                FieldKeys = new List<string> { "FID", "FEntity_FEntryID AS FEntryID", "FEntity_FSeq AS FEntrySeq", "FBillNo", "FDate", "FMaterialID.FMasterId AS FMaterialID", "FMaterialID.FNumber AS FMaterialIDNumber", "FMaterialID.FName AS FMaterialIDName", "FMaterialID.FSpecification AS FMaterialIDSpecification", "FQty", "FQty AS SourceQty", "FUnitID", "FUnitID.FNumber AS FUnitIDNumber", "FUnitID.FName AS FUnitIDName", "FLot.FNumber AS FLot_Text", "FMaterialID.FIsBatchManage AS FMaterialIDIsBatchManage", "FMaterialID.FIsKFPeriod AS FMaterialIDIsKFPeriod", "FMaterialID.FIsSNManage AS FMaterialIDIsSNManage", "FMaterialID.FExpPeriod AS FMaterialIDExpPeriod", "FMaterialID.FExpUnit AS FMaterialIDExpUnit", "FCustomerID", "FCustomerID.FNumber AS FCustomerIDNumber", "FCustomerID.FName AS FCustomerIDName", "FPRODUCEDATE AS FProduceDate", "FEXPIRYDATE AS FExpiryDate", "FDeliveryOrgID", "FDeliveryOrgID.FNumber AS FDeliveryOrgIDNumber", "FDeliveryOrgID.FName AS FDeliveryOrgIDName", "FMaterialID.F_asdf_Text9 AS Version", "FMaterialID.FMnemonicCode AS FHelpCode", "F_asdf_Text AS CustomerBillNo", "FCustMatID AS FMapId", "FCustMatID.FNumber AS FMapNumber", "FCustMatID.FName AS FMapName", "FMaterialID.FNETWEIGHT AS NetWeight", "FMaterialID.FGROSSWEIGHT AS GrossWeight", "FMaterialID.F_asdf_Integer1 AS MinPackQty", "F_UNW_BaseProperty_83g AS TortaviaApplicant", "F_UNW_Text_qtr AS TortaviaBuyer", "F_UNW_BaseProperty_re5 AS CustomerProject", "F_UNW_BaseProperty_apv AS ProductionStage" },
                PageNo = input.Page,
                PageSize = input.PageSize,
            };

            // Narrows the query to exact (bill, entry) pairs joined by OR. An empty ComboIds list
            // leaves the custom filter empty. For example, pairs {1,10} and {2,20} give "((FID=1
            // AND FEntity_FEntryID=10) OR (FID=2 AND FEntity_FEntryID=20))".
            queryParam.CustomFilter = input.ComboIds.Count == 0
                ? ""
                : "(" + string.Join(" OR ", input.ComboIds.Select(o => $"(FID={o.Id} AND FEntity_FEntryID={o.EntryId})")) + ")";
            // Every text filter below is added only when its input is not blank, and each is a
            // Contains match, so partial numbers and names still find rows.
            if (!string.IsNullOrWhiteSpace(input.BillNo))
                queryParam.Filters.Add(new QueryFilter("FBillNo", QueryType.Contains, input.BillNo));
            if (!string.IsNullOrWhiteSpace(input.MaterialIdNumber))
                queryParam.Filters.Add(new QueryFilter("FMaterialID.FNumber", QueryType.Contains, input.MaterialIdNumber));
            if (!string.IsNullOrWhiteSpace(input.MaterialIdName))
                queryParam.Filters.Add(new QueryFilter("FMaterialID.FName", QueryType.Contains, input.MaterialIdName));
            // The two date bounds are inclusive and independent: either one alone gives an
            // open-ended range.
            if (input.DateBegin != null)
                queryParam.Filters.Add(new QueryFilter("FDate", QueryType.GreaterThanOrEquals, input.DateBegin));
            if (input.DateEnd != null)
                queryParam.Filters.Add(new QueryFilter("FDate", QueryType.LessThanOrEquals, input.DateEnd));
            if (!string.IsNullOrWhiteSpace(input.CustIdNumber))
                queryParam.Filters.Add(new QueryFilter("FCustomerID.FNumber", QueryType.Contains, input.CustIdNumber));
            if (!string.IsNullOrWhiteSpace(input.CustIdName))
                queryParam.Filters.Add(new QueryFilter("FCustomerID.FName", QueryType.Contains, input.CustIdName));
            if (!string.IsNullOrWhiteSpace(input.DeliveryOrgIdNumber))
                queryParam.Filters.Add(new QueryFilter("FDeliveryOrgID.FNumber", QueryType.Contains, input.DeliveryOrgIdNumber));
            if (!string.IsNullOrWhiteSpace(input.DeliveryOrgIdName))
                queryParam.Filters.Add(new QueryFilter("FDeliveryOrgID.FName", QueryType.Contains, input.DeliveryOrgIdName));
            if (!string.IsNullOrWhiteSpace(input.FMapNumber))
                queryParam.Filters.Add(new QueryFilter("FCustMatID.FNumber", QueryType.Contains, input.FMapNumber));
            if (!string.IsNullOrWhiteSpace(input.CustomerBillNo))
                queryParam.Filters.Add(new QueryFilter("F_asdf_Text", QueryType.Contains, input.CustomerBillNo));

            // Passes the delivery org number field, so the current user's org restriction is
            // applied to the delivering organization.
            AddOrgFilterByUser(queryParam, "FDeliveryOrgID.FNumber");

            // These two filters are always added, whatever the input, so only entries with this
            // document status and close status are listed.
            queryParam.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));
            queryParam.Filters.Add(new QueryFilter("FCLOSESTATUS", QueryType.Equals, "A"));

            // GetOrderBy works against the declared field keys and may return null. In that case
            // rows are sorted by descending FID, which keeps paging order stable.
            var orderBy = GetOrderBy(input, queryParam.FieldKeys);
            queryParam.Orders.Add(orderBy ?? new QueryOrder("FID", QueryOrderType.Desc));
            var billResult = await PageQuery(queryParam);

            // Made counts are matched on the bill and entry ids under the SAL_DELIVERYNOTICE key.
            // A missing id is passed on as an empty string rather than null.
            await FillMadeCountAsync(billResult.Items, "SAL_DELIVERYNOTICE", u => u["FID"]?.ToString() ?? "", u => u["FEntryID"]?.ToString() ?? "");

            // Must run after paging, because it only looks up mappings for the rows on the current
            // page.
            await FillCustMatMapping(billResult.Items);

            // 统一设置默认值为0
            foreach (var item in billResult.Items)
            {
                // TryAdd does not overwrite a ratio that is already present, so only rows without
                // one get 0.
                item.TryAdd("MinPackRatio", 0); // 最小包装数比例
            }
            return billResult;
        }
        /// <summary>
        /// 客户料号映射 特殊字段
        /// </summary>
        /// <param name="resultItems"></param>
        /// <returns></returns>
        private async Task FillCustMatMapping(IEnumerable<Dictionary<string, object>> resultItems)
        {
            // Collects every matching mapping record in allData first, then matches the result
            // rows against it in memory.
            var client = K3CloudInterface.GetK3CloudClient();
            var cusProjectNo = "F_asdf_MulLangText_83g";
            List<Dictionary<string, object>> allData = new();

            // 将数据分块处理，每块最多25条
            var chunks = resultItems.Chunk(25);
            foreach (var chunk in chunks)
            {
                // 构建当前块的查询条件
                var filterConditions = new List<string>();
                foreach (var item in chunk)
                {
                    // Single quotes are doubled because the ids are placed inside quoted literals
                    // in the filter text.
                    var customerId = (item["FCustomerId"]?.ToString() ?? "").Replace("'", "''");
                    var materialId = (item["FMaterialId"]?.ToString() ?? "").Replace("'", "''");
                    filterConditions.Add($"(FMaterialId.FMasterId = '{materialId}' AND FCustomerId = '{customerId}')");
                }

                // 查询当前块的数据
                var chunkData = await client.QueryBillData(new QueryBillParam
                {
                    FormId = "SAL_CustMatMapping",
                    FieldKeys = ["FCustMatNo", "FCustMatName", "FID AS FID", "FEntity_FEntryID AS FEntryID", "FMaterialId.FMasterId AS FMaterialId", "FCustomerId", cusProjectNo + " AS CusProjectNo"],
                    Filters = [],
                    CustomFilter = string.Join(" OR ", filterConditions),
                    Orders = [],
                    PageNo = 0,
                    PageSize = 0
                });

                // 追加到总结果中
                allData.AddRange(chunkData);
            }

            // 为每个结果项添加客户项目号
            foreach (var item in resultItems)
            {
                // Rows are matched on the string forms of customer and material id, with null
                // treated as an empty string on both sides.
                var customerId = item["FCustomerId"]?.ToString() ?? "";
                var materialId = item["FMaterialId"]?.ToString() ?? "";

                // When several mapping records share the same customer and material, the first one
                // returned wins. The search is a linear scan of allData for each row.
                var matchedItem = allData.FirstOrDefault(r =>
                    customerId == (r["FCustomerId"]?.ToString() ?? "") &&
                    materialId == (r["FMaterialId"]?.ToString() ?? ""));

                // Rows with no match get no CusProjectNo key at all. NewBarcodeMapping handles
                // this through its ContainsKey check.
                if (matchedItem != null)
                {
                    item["CusProjectNo"] = matchedItem["CusProjectNo"];
                }
            }
        }
        /// <summary>
        /// 初始化条码数据映射
        /// </summary>
        /// <param name="billRow"></param>
        /// <param name="barcode"></param>
        protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
        {
            // The base mapping runs first, so each assignment below overrides whatever the base
            // set for the same property.
            base.NewBarcodeMapping(billRow, barcode);
            // Every barcode created from this service gets this barcode type and the
            // SAL_DELIVERYNOTICE source key, whatever the row contains.
            barcode.BarcodeType = BarcodeType.不合格品销售出库;
            barcode.SourceBillKey = "SAL_DELIVERYNOTICE";
            barcode.SourceBillId = billRow["FID"]?.ToString() ?? "";
            barcode.SourceBillEntryId = billRow["FEntryID"]?.ToString() ?? "";
            barcode.SourceBillNo = billRow["FBillNo"]?.ToString() ?? "";
            barcode.SourceBillEntrySeq = billRow["FEntrySeq"]?.ToString() ?? "";
            barcode.MaterialId = billRow["FMaterialID"]?.ToString() ?? "";
            barcode.MaterialNumber = billRow["FMaterialIDNumber"]?.ToString() ?? "";
            barcode.MaterialName = billRow["FMaterialIDName"]?.ToString() ?? "";
            barcode.MaterialShortNumber = "";
            barcode.MaterialSpec = billRow["FMaterialIDSpecification"]?.ToString() ?? "";
            // Convert.ToDecimal returns 0 for a null object, so a missing quantity becomes 0
            // instead of throwing.
            barcode.Qty = Convert.ToDecimal(billRow["FQty"]);
            barcode.SourceQty = Convert.ToDecimal(billRow["SourceQty"]);
            barcode.UnitId = billRow["FUnitID"]?.ToString() ?? "";
            barcode.UnitNumber = billRow["FUnitIDNumber"]?.ToString() ?? "";
            barcode.UnitName = billRow["FUnitIDName"]?.ToString() ?? "";
            barcode.BatchNo = billRow["FLot_Text"]?.ToString() ?? "";
            // Convert.ToBoolean returns false for null, so a missing management flag reads as
            // unmanaged.
            barcode.IsBatchManage = Convert.ToBoolean(billRow["FMaterialIDIsBatchManage"]);
            barcode.IsSnManage = Convert.ToBoolean(billRow["FMaterialIDIsSNManage"]);
            barcode.IsKfPeriod = Convert.ToBoolean(billRow["FMaterialIDIsKFPeriod"]);
            // The shelf-life period and its unit are combined by CalcExpPeriod. A null period is
            // turned into 0 before conversion.
            barcode.ExpPeriod = K3CloudClient.CalcExpPeriod(Convert.ToInt32(billRow["FMaterialIDExpPeriod"] ?? 0), billRow["FMaterialIDExpUnit"]?.ToString() ?? "");
            // If there is no produce date, shelf-life-controlled materials default to today's date
            // (time stripped). All other materials keep null.
            barcode.ProduceDate = billRow["FPRODUCEDATE"] != null ? Convert.ToDateTime(billRow["FPRODUCEDATE"]) : (barcode.IsKfPeriod ? DateTime.Now.Date : null);
            barcode.ExpiryDate = billRow["FEXPIRYDATE"] != null ? Convert.ToDateTime(billRow["FEXPIRYDATE"]) : null;
            barcode.CustomerId = billRow["FCustomerID"]?.ToString() ?? "";
            barcode.CustomerNumber = billRow["FCustomerIDNumber"]?.ToString() ?? "";
            barcode.CustomerName = billRow["FCustomerIDName"]?.ToString() ?? "";
            barcode.Version = billRow["Version"]?.ToString() ?? "";
            barcode.FHelpCode = billRow["FHelpCode"]?.ToString() ?? "";
            barcode.CustomerBillNo = billRow["CustomerBillNo"]?.ToString() ?? "";
            // The three customer-material fields keep null when the row value is null, so "no
            // mapping" stays distinct from an empty string.
            barcode.FMapId = billRow["FMapId"] == null ? null : (billRow["FMapId"]?.ToString() ?? "");
            barcode.FMapNumber = billRow["FMapNumber"] == null ? null : (billRow["FMapNumber"]?.ToString() ?? "");
            barcode.FMapName = billRow["FMapName"] == null ? null : (billRow["FMapName"]?.ToString() ?? "");
            // The source bill date stays null when FDate is missing; it is not set to a default
            // date.
            barcode.SourceBillDate = billRow["FDate"] == null ? null : Convert.ToDateTime(billRow["FDate"]);

            // A null or empty weight becomes 0, which avoids Convert.ToDecimal failing on an empty
            // string.
            barcode.GrossWeight = string.IsNullOrEmpty(billRow["GrossWeight"]?.ToString() ?? "") ? 0 : Convert.ToDecimal(billRow["GrossWeight"]);
            barcode.NetWeight = string.IsNullOrEmpty(billRow["NetWeight"]?.ToString() ?? "") ? 0 : Convert.ToDecimal(billRow["NetWeight"]);
            // These keys may be missing from the row, either when no mapping matched or when the
            // row came from elsewhere. ContainsKey guards the lookup, and a missing key becomes an
            // empty string.
            barcode.CusProjectNo = billRow.ContainsKey("CusProjectNo") ? (billRow["CusProjectNo"]?.ToString() ?? "") : "";
            barcode.TortaviaApplicant = billRow.ContainsKey("TortaviaApplicant") ? (billRow["TortaviaApplicant"]?.ToString() ?? "") : "";
            barcode.TortaviaBuyer = billRow.ContainsKey("TortaviaBuyer") ? (billRow["TortaviaBuyer"]?.ToString() ?? "") : "";
            barcode.CustomerProject = billRow.ContainsKey("CustomerProject") ? (billRow["CustomerProject"]?.ToString() ?? "") : "";
            barcode.ProductionStage = billRow.ContainsKey("ProductionStage") ? (billRow["ProductionStage"]?.ToString() ?? "") : "";
        }
    }
}
