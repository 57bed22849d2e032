/*
 * Lists sales delivery notice lines queried from K3 Cloud for label generation, and copies a
 * chosen line onto a barcode record. PageAsync builds the query from aliased fields, optional user
 * filters, a line selection, an organisation restriction and fixed status filters. It then runs
 * the base PageQuery and enriches each returned row with made counts, a customer project number
 * and a default MinPackRatio. NewBarcodeMapping reads rows by the alias keys from that field list,
 * so renaming an alias in the query means changing the matching key read there, or the indexer
 * throws.
 */
using Admin.NET.Core;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud;

/// <summary>
/// 生成标签之K3Cloud
/// 内销发货通知单
/// </summary>
[ApiDescriptionSettings("Erp K3 Cloud", Name = "PackageSalDeliveryNoticeToHnIn", Module = "erp/k3Cloud", Order = 100)]
public class PackageK3CloudSalDeliveryNoticeToHnInService : PackageK3CloudSalDeliveryNoticeBase
{
    public PackageK3CloudSalDeliveryNoticeToHnInService(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// 分页查询
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3CloudSalDeliveryNoticeInput input)
    {

        // Each "X AS Y" entry comes back under the key Y, e.g. FMaterialID.FMasterId is read later
        // as FMaterialID. FQty is selected twice so each row carries it under both FQty and
        // SourceQty.
        var query = new QueryBillParam
        {
            FormId = "SAL_DELIVERYNOTICE",
            FieldKeys = new List<string> { "FID", "FEntity_FEntryID AS FEntryID", "FEntity_FSeq AS FEntrySeq", 
                "FBillNo", "FDate", "FMaterialID.FMasterId AS FMaterialID", "FMaterialID.FNumber AS FMaterialIDNumber", "FMaterialID.FName AS FMaterialIDName",
                "FMaterialID.FSpecification AS FMaterialIDSpecification", "FQty", "FQty AS SourceQty", "FUnitID", "FUnitID.FNumber AS FUnitIDNumber", "FUnitID.FName AS FUnitIDName", "FLot.FNumber AS FLot_Text",
                "FMaterialID.FIsBatchManage AS FMaterialIDIsBatchManage", "FMaterialID.FIsKFPeriod AS FMaterialIDIsKFPeriod", "FMaterialID.FIsSNManage AS FMaterialIDIsSNManage", "FMaterialID.FExpPeriod AS FMaterialIDExpPeriod", "FMaterialID.FExpUnit AS FMaterialIDExpUnit", 
                "FCustomerID", "FCustomerID.FNumber AS FCustomerIDNumber", "FCustomerID.FName AS FCustomerIDName", "FPRODUCEDATE AS FProduceDate", "FEXPIRYDATE AS FExpiryDate", 
                "FDeliveryOrgID", "FDeliveryOrgID.FNumber AS FDeliveryOrgIDNumber", "FDeliveryOrgID.FName AS FDeliveryOrgIDName", 
                "FMaterialID.F_asdf_Text9 AS Version", "FMaterialID.FMnemonicCode AS FHelpCode", "F_asdf_Text AS CustomerBillNo", 
                "FCustMatID AS FMapId", "FCustMatID.FNumber AS FMapNumber", "FCustMatID.FName AS FMapName", "FMaterialID.FNETWEIGHT AS NetWeight", "FMaterialID.FGROSSWEIGHT AS GrossWeight",
                "FMaterialID.F_asdf_Decimal3 AS MinPackQty", "F_UNW_BaseProperty_83g AS TortaviaApplicant", "F_UNW_Text_qtr AS TortaviaBuyer", "F_UNW_BaseProperty_re5 AS CustomerProject", "F_UNW_BaseProperty_apv AS ProductionStage"
            },
            PageNo = input.Page,
            PageSize = input.PageSize,
        };
        // With no ComboIds there is no custom filter. Otherwise ids (100,1) and (100,2) give
        // "((FID=100 AND FEntity_FEntryID=1) OR (FID=100 AND FEntity_FEntryID=2))". The outer
        // parentheses keep the OR group together.
        query.CustomFilter = input.ComboIds.Count == 0 ? "" : $"({string.Join(" OR ", input.ComboIds.Select(o => $"(FID={o.Id} AND FEntity_FEntryID={o.EntryId})"))})";
        // Each text filter is a Contains match and is added only for a non-blank input, so a blank
        // input leaves that field unrestricted.
        if (!string.IsNullOrWhiteSpace(input.BillNo)) query.Filters.Add(new QueryFilter { FieldKey = "FBillNo", Op = QueryType.Contains, Value = input.BillNo });
        if (!string.IsNullOrWhiteSpace(input.MaterialIdNumber)) query.Filters.Add(new QueryFilter { FieldKey = "FMaterialID.FNumber", Op = QueryType.Contains, Value = input.MaterialIdNumber });
        if (!string.IsNullOrWhiteSpace(input.MaterialIdName)) query.Filters.Add(new QueryFilter { FieldKey = "FMaterialID.FName", Op = QueryType.Contains, Value = input.MaterialIdName });

        // Both date bounds are inclusive and each is optional, so giving only one of them leaves
        // the range open on the other side.
        if (input.DateBegin != null) query.Filters.Add(new QueryFilter { FieldKey = "FDate", Op = QueryType.GreaterThanOrEquals, Value = input.DateBegin });
        if (input.DateEnd != null) query.Filters.Add(new QueryFilter { FieldKey = "FDate", Op = QueryType.LessThanOrEquals, Value = input.DateEnd });

        if (!string.IsNullOrWhiteSpace(input.CustIdNumber)) query.Filters.Add(new QueryFilter { FieldKey = "FCustomerID.FNumber", Op = QueryType.Contains, Value = input.CustIdNumber });
        if (!string.IsNullOrWhiteSpace(input.CustIdName)) query.Filters.Add(new QueryFilter { FieldKey = "FCustomerID.FName", Op = QueryType.Contains, Value = input.CustIdName });

        if (!string.IsNullOrWhiteSpace(input.DeliveryOrgIdNumber)) query.Filters.Add(new QueryFilter { FieldKey = "FDeliveryOrgID.FNumber", Op = QueryType.Contains, Value = input.DeliveryOrgIdNumber });
        if (!string.IsNullOrWhiteSpace(input.DeliveryOrgIdName)) query.Filters.Add(new QueryFilter { FieldKey = "FDeliveryOrgID.FName", Op = QueryType.Contains, Value = input.DeliveryOrgIdName });

        if (!string.IsNullOrWhiteSpace(input.FMapNumber)) query.Filters.Add(new QueryFilter { FieldKey = "FCustMatID.FNumber", Op = QueryType.Contains, Value = input.FMapNumber });
        // F_asdf_Text is the same bill field that the field list returns as CustomerBillNo.
        if (!string.IsNullOrWhiteSpace(input.CustomerBillNo)) query.Filters.Add(new QueryFilter { FieldKey = "F_asdf_Text", Op = QueryType.Contains, Value = input.CustomerBillNo });

        // Hands the delivery organisation number field to the base helper, which adds the
        // organisation filter for the current user.
        AddOrgFilterByUser(query, "FDeliveryOrgID.FNumber");
        // These two status filters are always added, whatever the input, so only lines with
        // document status C and close status A are listed.
        query.Filters.Add(new QueryFilter { FieldKey = "FDocumentStatus", Op = QueryType.Equals, Value = "C" });
        query.Filters.Add(new QueryFilter { FieldKey = "FCLOSESTATUS", Op = QueryType.Equals, Value = "A" });

        // When GetOrderBy returns null, the fallback sorts by FID descending, so the highest bill
        // ids come first.
        var order = GetOrderBy(input, query.FieldKeys);
        query.Orders.Add(order ?? new QueryOrder { FieldKey = "FID", QueryOrderType = QueryOrderType.Desc });
        var list = await PageQuery(query);
        // Made counts are looked up per bill id and entry id. A null id is passed as an empty
        // string.
        await FillMadeCountAsync(list.Items, "SAL_DELIVERYNOTICE", u => u["FID"]?.ToString() ?? "", u => u["FEntryID"]?.ToString() ?? "");
        // Runs after paging, so mapping lookups cover only the rows of the current page.
        await FillCustMatMapping(list.Items);
        foreach (var item in list.Items)
        {
            // TryAdd keeps any MinPackRatio a row already has and adds 1000 only when the key is
            // missing.
            item.TryAdd("MinPackRatio", 1000);
        }
        return list;
    }

    /// <summary>
    /// 从单据行新建条码映射
    /// </summary>
    /// <param name="billRow"></param>
    /// <param name="barcode"></param>
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        // The base mapping runs first, so any field it sets that is also assigned below is
        // overwritten by the values from this bill row.
        base.NewBarcodeMapping(billRow, barcode);

        barcode.BarcodeType = BarcodeType.K3CloudSalDeliveryNotice;
        barcode.SourceBillKey = "SAL_DELIVERYNOTICE";

        // Text fields fall back to an empty string when the value is null. A key missing from the
        // row throws instead.
        barcode.SourceBillId = billRow["FID"]?.ToString() ?? "";
        barcode.SourceBillEntryId = billRow["FEntryID"]?.ToString() ?? "";
        barcode.SourceBillNo = billRow["FBillNo"]?.ToString() ?? "";
        barcode.SourceBillEntrySeq = billRow["FEntrySeq"]?.ToString() ?? "";

        barcode.MaterialId = billRow["FMaterialID"]?.ToString() ?? "";
        barcode.MaterialNumber = billRow["FMaterialIDNumber"]?.ToString() ?? "";
        barcode.MaterialName = billRow["FMaterialIDName"]?.ToString() ?? "";
        barcode.MaterialShortNumber = "";
        barcode.MaterialSpec = billRow["FMaterialIDSpecification"]?.ToString() ?? "";

        // Convert.ToDecimal turns a null quantity into 0.
        barcode.Qty = Convert.ToDecimal(billRow["FQty"]);
        barcode.SourceQty = Convert.ToDecimal(billRow["SourceQty"]);
        barcode.UnitId = billRow["FUnitID"]?.ToString() ?? "";
        barcode.UnitNumber = billRow["FUnitIDNumber"]?.ToString() ?? "";
        barcode.UnitName = billRow["FUnitIDName"]?.ToString() ?? "";

        barcode.BatchNo = billRow["FLot_Text"]?.ToString() ?? "";
        // Convert.ToBoolean turns a null flag into false.
        barcode.IsBatchManage = Convert.ToBoolean(billRow["FMaterialIDIsBatchManage"]);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FMaterialIDIsSNManage"]);
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FMaterialIDIsKFPeriod"]);
        // A missing period becomes 0 and a missing unit becomes an empty string before
        // CalcExpPeriod combines them.
        barcode.ExpPeriod = K3CloudClient.CalcExpPeriod(Convert.ToInt32(billRow["FMaterialIDExpPeriod"] ?? 0), billRow["FMaterialIDExpUnit"]?.ToString() ?? "");
        // The production date comes from the bill when present. Otherwise it is today's date for
        // shelf-life managed materials and null for others.
        barcode.ProduceDate = billRow["FPRODUCEDATE"] != null ? Convert.ToDateTime(billRow["FPRODUCEDATE"]) : barcode.IsKfPeriod ? DateTime.Now.Date : null;
        barcode.ExpiryDate = billRow["FEXPIRYDATE"] != null ? Convert.ToDateTime(billRow["FEXPIRYDATE"]) : null;

        barcode.CustomerId = billRow["FCustomerID"]?.ToString() ?? "";
        barcode.CustomerNumber = billRow["FCustomerIDNumber"]?.ToString() ?? "";
        barcode.CustomerName = billRow["FCustomerIDName"]?.ToString() ?? "";

        barcode.Version = billRow["Version"]?.ToString() ?? "";
        barcode.FHelpCode = billRow["FHelpCode"]?.ToString() ?? "";
        barcode.CustomerBillNo = billRow["CustomerBillNo"]?.ToString() ?? "";

        // Unlike the other text fields, these stay null when the row value is null, so "no
        // customer material" differs from an empty value.
        barcode.FMapId = billRow["FMapId"] != null ? billRow["FMapId"]?.ToString() ?? "" : null;
        barcode.FMapNumber = billRow["FMapNumber"] != null ? billRow["FMapNumber"]?.ToString() ?? "" : null;
        barcode.FMapName = billRow["FMapName"] != null ? billRow["FMapName"]?.ToString() ?? "" : null;

        // A missing bill date stays null rather than being converted.
        barcode.SourceBillDate = billRow["FDate"] == null ? null : Convert.ToDateTime(billRow["FDate"]);
        // A null or empty weight becomes 0, because Convert.ToDecimal throws on an empty string.
        barcode.GrossWeight = string.IsNullOrEmpty(billRow["GrossWeight"]?.ToString() ?? "") ? 0M : Convert.ToDecimal(billRow["GrossWeight"]);
        barcode.NetWeight = string.IsNullOrEmpty(billRow["NetWeight"]?.ToString() ?? "") ? 0M : Convert.ToDecimal(billRow["NetWeight"]);
        // These keys may be absent from a row; CusProjectNo exists only when FillCustMatMapping
        // found a mapping. ContainsKey avoids the exception and gives an empty string instead.
        barcode.CusProjectNo = billRow.ContainsKey("CusProjectNo") ? billRow["CusProjectNo"]?.ToString() ?? "" : "";
        barcode.TortaviaApplicant = billRow.ContainsKey("TortaviaApplicant") ? billRow["TortaviaApplicant"]?.ToString() ?? "" : "";
        barcode.TortaviaBuyer = billRow.ContainsKey("TortaviaBuyer") ? billRow["TortaviaBuyer"]?.ToString() ?? "" : "";
        barcode.CustomerProject = billRow.ContainsKey("CustomerProject") ? billRow["CustomerProject"]?.ToString() ?? "" : "";
        barcode.ProductionStage = billRow.ContainsKey("ProductionStage") ? billRow["ProductionStage"]?.ToString() ?? "" : "";

    }

    /// <summary>
    /// Fetches customer material mappings for each row's material and customer pair, then copies
    /// the first matching mapping's CusProjectNo into that row. Rows with no match get no
    /// CusProjectNo key.
    /// </summary>
    private async Task FillCustMatMapping(IEnumerable<Dictionary<string, object>> resultItems)
    {
        var client = K3CloudInterface.GetK3CloudClient();
        // This mapping field is returned under the alias CusProjectNo, the key later read by
        // NewBarcodeMapping.
        string cusProjectNo = $"F_asdf_MulLangText_83g";
        var allData = new List<Dictionary<string, object>>();
        // Batches of 25 rows keep each OR filter bounded. For example, 60 rows give three queries
        // of 25, 25 and 10 pairs.
        foreach (var batch in resultItems.Chunk(25))
        {
            var all = new List<string>();
            foreach (var item in batch)
            {
                string customerId = item["FCustomerId"]?.ToString() ?? "";
                string materialId = item["FMaterialId"]?.ToString() ?? "";
                // Single quotes are doubled so a value such as O'Brien becomes O''Brien inside the
                // quoted filter literal.
                all.Add($"(FMaterialId.FMasterId = '{materialId.Replace("'", "''")}' AND FCustomerId = '{customerId.Replace("'", "''")}')");
            }

            var data = await client.QueryBillData(new QueryBillParam
            {
                FormId = "SAL_CustMatMapping",
                FieldKeys = new List<string> { "FCustMatNo", "FCustMatName", "FID AS FID", "FEntity_FEntryID AS FEntryID", "FMaterialId.FMasterId AS FMaterialId", "FCustomerId", cusProjectNo + " AS CusProjectNo" },
                Filters = [],
                CustomFilter = string.Join(" OR ", all),
                Orders = [],
                PageNo = 0,
                PageSize = 0
            });
            // Results from all batches are pooled, so the matching below searches every fetched
            // mapping regardless of which batch returned it.
            allData.AddRange(data);
        }
        foreach (var item in resultItems)
        {
            string customerId = item["FCustomerId"]?.ToString() ?? "";
            string materialId = item["FMaterialId"]?.ToString() ?? "";

            // Linear search over all fetched mappings. When several mappings share a customer and
            // material, the first one returned wins, and every row with that pair gets the same
            // value.
            var find = allData.FirstOrDefault(r => customerId == (r["FCustomerId"]?.ToString() ?? "") && materialId == (r["FMaterialId"]?.ToString() ?? ""));
            if (find != null)
            {
                item["CusProjectNo"] = find["CusProjectNo"];
            }
        }
    }
}
