/*
 * Pages through the entry rows of the K3 Cloud form SAL_DELIVERYNOTICE and turns a chosen row into
 * a shipping barcode. PageAsync builds a QueryBillParam from aliased field keys, then either looks
 * up explicit combo ids or applies the caller's filters and ordering. On both paths the page is
 * then passed to FillMadeCountAsync. NewBarcodeMapping reads those rows back by the alias names
 * set in the field list, so the two methods must agree on every alias.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud;

/// <summary>
/// 销售-发货通知单（已废弃）
/// </summary>
[NonController]
[ApiDescriptionSettings("Erp K3 Cloud", Name = "SalDeliveryNotice", Module = "erp/k3Cloud", Order = 100)]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3CloudSalDeliveryNoticeService : K3CloudBaseService<K3CloudSalDeliveryNoticeInput>, IDynamicApiController, ITransient, IPrivateDependency
{
    public K3CloudSalDeliveryNoticeService(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Returns one page of rows as dictionaries keyed by the aliases below; paging comes straight
    /// from input.Page and input.PageSize.
    /// </summary>
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(
        K3CloudSalDeliveryNoticeInput input)
    {
        // Each "path AS alias" entry fixes the dictionary key a column arrives under. FQty is
        // fetched twice, as FQty and as SourceQty, so each row carries both keys.
        var qb = new QueryBillParam
        {
            FormId = "SAL_DELIVERYNOTICE",
            FieldKeys =
            [
                "FID",
                "FEntity_FEntryID AS FEntryID",
                "FEntity_FSeq AS FEntrySeq",
                "FBillNo",
                "FDate",
                "FMaterialID.FMasterId AS FMaterialID",
                "FMaterialID.FNumber AS FMaterialIDNumber",
                "FMaterialID.FName AS FMaterialIDName",
                "FMaterialID.FSpecification AS FMaterialIDSpecification",
                "FQty",
                "FQty AS SourceQty",
                "FUnitID",
                "FUnitID.FNumber AS FUnitIDNumber",
                "FUnitID.FName AS FUnitIDName",
                "FLot.FNumber AS FLot_Text",
                "FMaterialID.FIsBatchManage AS FMaterialIDIsBatchManage",
                "FMaterialID.FIsKFPeriod AS FMaterialIDIsKFPeriod",
                "FMaterialID.FIsSNManage AS FMaterialIDIsSNManage",
                "FMaterialID.FExpPeriod AS FMaterialIDExpPeriod",
                "FMaterialID.FExpUnit AS FMaterialIDExpUnit",
                "FCustomerID",
                "FCustomerID.FNumber AS FCustomerIDNumber",
                "FCustomerID.FName AS FCustomerIDName",
                "FCustomerID.FShortName AS FCustomerIDFShortName",
                "FPRODUCEDATE AS FProduceDate",
                "FEXPIRYDATE AS FExpiryDate",
                "FDeliveryOrgID",
                "FDeliveryOrgID.FNumber AS FDeliveryOrgIDNumber",
                "FDeliveryOrgID.FName AS FDeliveryOrgIDName"
            ],
            PageNo = input.Page,
            PageSize = input.PageSize
        };

        SqlSugarPagedList<Dictionary<string, object>> result;
        // A non-empty ComboIds list takes over the query: none of the filters or ordering below
        // are added, and only the field list and paging go with it. FID and FEntity_FEntryID are
        // passed as the two key fields.
        if (input.ComboIds.Count > 0)
        {
            result = await ComboIdsQuery(qb, input.ComboIds, "FID", "FEntity_FEntryID");
        }
        else
        {
            // A criterion adds a filter only when supplied, so blank strings and unset dates add
            // nothing, and an all-empty input pages through every delivery notice. Text fields
            // match with Contains, while FInterID and CustShortName must match exactly.
            if (!string.IsNullOrWhiteSpace(input.BillNo))
                qb.Filters.Add(new QueryFilter("FBillNo", QueryType.Contains, input.BillNo));
            if (!string.IsNullOrWhiteSpace(input.MaterialIdNumber))
                qb.Filters.Add(new QueryFilter("FMaterialID.FNumber", QueryType.Contains, input.MaterialIdNumber));
            if (!string.IsNullOrWhiteSpace(input.MaterialIdName))
                qb.Filters.Add(new QueryFilter("FMaterialID.FName", QueryType.Contains, input.MaterialIdName));
            // Both date bounds are inclusive. Giving only DateBegin, say 1 March, keeps every bill
            // dated on or after that day with no upper limit.
            if (input.DateBegin.HasValue)
                qb.Filters.Add(new QueryFilter("FDate", QueryType.GreaterThanOrEquals, input.DateBegin));
            if (input.DateEnd.HasValue)
                qb.Filters.Add(new QueryFilter("FDate", QueryType.LessThanOrEquals, input.DateEnd));
            if (!string.IsNullOrWhiteSpace(input.CustIdNumber))
                qb.Filters.Add(new QueryFilter("FCustomerID.FNumber", QueryType.Contains, input.CustIdNumber));
            if (!string.IsNullOrWhiteSpace(input.CustIdName))
                qb.Filters.Add(new QueryFilter("FCustomerID.FName", QueryType.Contains, input.CustIdName));
            if (!string.IsNullOrWhiteSpace(input.DeliveryOrgIdNumber))
                qb.Filters.Add(new QueryFilter("FDeliveryOrgID.FNumber", QueryType.Contains, input.DeliveryOrgIdNumber));
            if (!string.IsNullOrWhiteSpace(input.DeliveryOrgIdName))
                qb.Filters.Add(new QueryFilter("FDeliveryOrgID.FName", QueryType.Contains, input.DeliveryOrgIdName));
            if (!string.IsNullOrWhiteSpace(input.FInterID))
                qb.Filters.Add(new QueryFilter("FID", QueryType.Equals, input.FInterID));
            if (!string.IsNullOrWhiteSpace(input.CustShortName))
                qb.Filters.Add(new QueryFilter("FCustomerID.FShortName", QueryType.Equals, input.CustShortName));
            // Only null skips this filter; an empty InMaterialNumbers list still adds a StdIn
            // filter.
            if (input.InMaterialNumbers != null)
                qb.Filters.Add(new QueryFilter("FMaterialID.FNumber", QueryType.StdIn, input.InMaterialNumbers));
            // When GetOrderBy returns null, rows fall back to FID descending.
            var order = GetOrderBy(input, qb.FieldKeys);
            qb.Orders.Add(order ?? new QueryOrder("FID", QueryOrderType.Desc));
            result = await PageQuery(qb, "FID", "FEntity_FEntryID");
        }

        // The selectors turn a null FID or FEntryID value into an empty string instead of calling
        // ToString on null.
        await FillMadeCountAsync(result.Items, "SAL_DELIVERYNOTICE", u => u["FID"]?.ToString() ?? "",
            u => u["FEntryID"]?.ToString() ?? "");
        return result;
    }

    /// <summary>
    /// Runs the base mapping first, so every assignment here overrides it. A lookup throws
    /// KeyNotFoundException if its alias is missing from the row.
    /// </summary>
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        base.NewBarcodeMapping(billRow, barcode);
        barcode.BarcodeType = BarcodeType.发货码;
        barcode.SourceBillKey = "SAL_DELIVERYNOTICE";
        barcode.SourceBillId = billRow["FID"]?.ToString() ?? "";
        barcode.SourceBillEntryId = billRow["FEntryID"]?.ToString() ?? "";
        barcode.SourceBillNo = billRow["FBillNo"]?.ToString() ?? "";
        barcode.SourceBillEntrySeq = billRow["FEntrySeq"]?.ToString() ?? "";
        barcode.MaterialId = billRow["FMaterialID"]?.ToString() ?? "";
        barcode.MaterialNumber = billRow["FMaterialIDNumber"]?.ToString() ?? "";
        barcode.MaterialName = billRow["FMaterialIDName"]?.ToString() ?? "";
        // Always blank, since no short number column is fetched.
        barcode.MaterialShortNumber = "";
        barcode.MaterialSpec = billRow["FMaterialIDSpecification"]?.ToString() ?? "";
        // Convert.ToDecimal maps a null quantity to 0 and Convert.ToBoolean maps the null flags
        // below to false; a non-numeric string throws instead.
        barcode.Qty = Convert.ToDecimal(billRow["FQty"]!);
        barcode.UnitId = billRow["FUnitID"]?.ToString() ?? "";
        barcode.UnitNumber = billRow["FUnitIDNumber"]?.ToString() ?? "";
        barcode.UnitName = billRow["FUnitIDName"]?.ToString() ?? "";
        barcode.BatchNo = billRow["FLot_Text"]?.ToString() ?? "";
        barcode.IsBatchManage = Convert.ToBoolean(billRow["FMaterialIDIsBatchManage"]!);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FMaterialIDIsSNManage"]!);
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FMaterialIDIsKFPeriod"]!);
        // A null period becomes 0 and a null unit an empty string before both reach CalcExpPeriod.
        barcode.ExpPeriod = K3CloudClient.CalcExpPeriod(
            Convert.ToInt32(billRow["FMaterialIDExpPeriod"] ?? 0),
            billRow["FMaterialIDExpUnit"]?.ToString() ?? "");
        // Null dates stay null rather than becoming a default DateTime; any other value goes
        // through Convert.ToDateTime.
        barcode.ProduceDate = billRow["FProduceDate"] == null
            ? null
            : Convert.ToDateTime(billRow["FProduceDate"]!);
        barcode.ExpiryDate = billRow["FExpiryDate"] == null
            ? null
            : Convert.ToDateTime(billRow["FExpiryDate"]!);
        // Customer fields come from FCustomerID. The short name and delivery organisation columns
        // stay on the row but are not copied to the barcode.
        barcode.CustomerId = billRow["FCustomerID"]?.ToString() ?? "";
        barcode.CustomerNumber = billRow["FCustomerIDNumber"]?.ToString() ?? "";
        barcode.CustomerName = billRow["FCustomerIDName"]?.ToString() ?? "";
    }
}
