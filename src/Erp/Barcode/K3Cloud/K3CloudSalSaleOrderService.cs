/*
 * Pages through the entry rows of the K3 Cloud form SAL_SaleOrder and maps a selected row onto a
 * barcode. PageAsync fetches a fixed set of aliased fields, taking either the combo-id path or a
 * filtered and ordered path, and passes the resulting rows to FillMadeCountAsync.
 * NewBarcodeMapping later reads those rows by the same aliases, with FCustId supplying the
 * customer.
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
/// 销售-销售订单（已废弃）
/// </summary>
[NonController]
[ApiDescriptionSettings("Erp K3 Cloud", Name = "SalSaleOrder", Module = "erp/k3Cloud", Order = 100)]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3CloudSalSaleOrderService : K3CloudBaseService<K3CloudSalSaleOrderInput>, IDynamicApiController, ITransient, IPrivateDependency
{
    public K3CloudSalSaleOrderService(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Returns one page of sale order entry rows as dictionaries keyed by the field aliases below.
    /// </summary>
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(
        K3CloudSalSaleOrderInput input)
    {
        // Entry id and sequence come from the FSaleOrderEntry entity and are aliased to FEntryID
        // and FEntrySeq. FProduceDate and FExpiryDate have no alias, so they arrive under their
        // own names.
        var qb = new QueryBillParam
        {
            FormId = "SAL_SaleOrder",
            FieldKeys =
            [
                "FID",
                "FSaleOrderEntry_FEntryID AS FEntryID",
                "FSaleOrderEntry_FSeq AS FEntrySeq",
                "FBillNo",
                "FDate",
                "FMaterialId.FMasterId AS FMaterialId",
                "FMaterialId.FNumber AS FMaterialIdNumber",
                "FMaterialId.FName AS FMaterialIdName",
                "FMaterialId.FSpecification AS FMaterialIdSpecification",
                "FQty",
                "FUnitID",
                "FUnitID.FNumber AS FUnitIDNumber",
                "FUnitID.FName AS FUnitIDName",
                "FLot.FNumber AS FLot_Text",
                "FMaterialId.FIsBatchManage AS FMaterialIdIsBatchManage",
                "FMaterialId.FIsKFPeriod AS FMaterialIdIsKFPeriod",
                "FMaterialId.FIsSNManage AS FMaterialIdIsSNManage",
                "FMaterialId.FExpPeriod AS FMaterialIdExpPeriod",
                "FMaterialId.FExpUnit AS FMaterialIdExpUnit",
                "FCustId",
                "FCustId.FNumber AS FCustIdNumber",
                "FCustId.FName AS FCustIdName",
                "FProduceDate",
                "FExpiryDate",
                "FStockOrgId",
                "FStockOrgId.FNumber AS FStockOrgIdNumber",
                "FStockOrgId.FName AS FStockOrgIdName"
            ],
            PageNo = input.Page,
            PageSize = input.PageSize
        };

        SqlSugarPagedList<Dictionary<string, object>> result;
        // A non-empty ComboIds list bypasses all filters and ordering. FID and
        // FSaleOrderEntry_FEntryID are passed as the header and entry keys.
        if (input.ComboIds.Count > 0)
        {
            result = await ComboIdsQuery(qb, input.ComboIds, "FID", "FSaleOrderEntry_FEntryID");
        }
        else
        {
            // Each supplied value adds one Contains filter, or one bound for dates. Blank strings
            // and unset dates are ignored, so an empty input returns every sale order.
            if (!string.IsNullOrWhiteSpace(input.BillNo))
                qb.Filters.Add(new QueryFilter("FBillNo", QueryType.Contains, input.BillNo));
            if (!string.IsNullOrWhiteSpace(input.MaterialIdNumber))
                qb.Filters.Add(new QueryFilter("FMaterialId.FNumber", QueryType.Contains, input.MaterialIdNumber));
            if (!string.IsNullOrWhiteSpace(input.MaterialIdName))
                qb.Filters.Add(new QueryFilter("FMaterialId.FName", QueryType.Contains, input.MaterialIdName));
            // Bounds are inclusive. With only DateEnd set to 30 June, every order dated up to and
            // including that day is kept.
            if (input.DateBegin.HasValue)
                qb.Filters.Add(new QueryFilter("FDate", QueryType.GreaterThanOrEquals, input.DateBegin));
            if (input.DateEnd.HasValue)
                qb.Filters.Add(new QueryFilter("FDate", QueryType.LessThanOrEquals, input.DateEnd));
            if (!string.IsNullOrWhiteSpace(input.CustIdNumber))
                qb.Filters.Add(new QueryFilter("FCustId.FNumber", QueryType.Contains, input.CustIdNumber));
            if (!string.IsNullOrWhiteSpace(input.CustIdName))
                qb.Filters.Add(new QueryFilter("FCustId.FName", QueryType.Contains, input.CustIdName));
            // Organisation filters target FStockOrgId.
            if (!string.IsNullOrWhiteSpace(input.StockOrgIdNumber))
                qb.Filters.Add(new QueryFilter("FStockOrgId.FNumber", QueryType.Contains, input.StockOrgIdNumber));
            if (!string.IsNullOrWhiteSpace(input.StockOrgIdName))
                qb.Filters.Add(new QueryFilter("FStockOrgId.FName", QueryType.Contains, input.StockOrgIdName));
            // Falls back to FID descending when GetOrderBy gives no order.
            var order = GetOrderBy(input, qb.FieldKeys);
            qb.Orders.Add(order ?? new QueryOrder("FID", QueryOrderType.Desc));
            result = await PageQuery(qb, "FID", "FSaleOrderEntry_FEntryID");
        }

        // Null FID or FEntryID values are handed over as empty strings.
        await FillMadeCountAsync(result.Items, "SAL_SaleOrder", u => u["FID"]?.ToString() ?? "",
            u => u["FEntryID"]?.ToString() ?? "");
        return result;
    }

    /// <summary>
    /// Applies the base mapping first and then overrides it. The type is 发货码, and SourceBillKey is
    /// SAL_SaleOrder.
    /// </summary>
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        base.NewBarcodeMapping(billRow, barcode);
        barcode.BarcodeType = BarcodeType.发货码;
        barcode.SourceBillKey = "SAL_SaleOrder";
        barcode.SourceBillId = billRow["FID"]?.ToString() ?? "";
        barcode.SourceBillEntryId = billRow["FEntryID"]?.ToString() ?? "";
        barcode.SourceBillNo = billRow["FBillNo"]?.ToString() ?? "";
        barcode.SourceBillEntrySeq = billRow["FEntrySeq"]?.ToString() ?? "";
        barcode.MaterialId = billRow["FMaterialId"]?.ToString() ?? "";
        barcode.MaterialNumber = billRow["FMaterialIdNumber"]?.ToString() ?? "";
        barcode.MaterialName = billRow["FMaterialIdName"]?.ToString() ?? "";
        // Always empty; no short number is fetched.
        barcode.MaterialShortNumber = "";
        barcode.MaterialSpec = billRow["FMaterialIdSpecification"]?.ToString() ?? "";
        // Convert turns a null quantity into 0 and null flags into false, but throws on text it
        // cannot convert.
        barcode.Qty = Convert.ToDecimal(billRow["FQty"]!);
        barcode.UnitId = billRow["FUnitID"]?.ToString() ?? "";
        barcode.UnitNumber = billRow["FUnitIDNumber"]?.ToString() ?? "";
        barcode.UnitName = billRow["FUnitIDName"]?.ToString() ?? "";
        barcode.BatchNo = billRow["FLot_Text"]?.ToString() ?? "";
        barcode.IsBatchManage = Convert.ToBoolean(billRow["FMaterialIdIsBatchManage"]!);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FMaterialIdIsSNManage"]!);
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FMaterialIdIsKFPeriod"]!);
        // Missing period or unit values are replaced by 0 and an empty string before
        // CalcExpPeriod.
        barcode.ExpPeriod = K3CloudClient.CalcExpPeriod(
            Convert.ToInt32(billRow["FMaterialIdExpPeriod"] ?? 0),
            billRow["FMaterialIdExpUnit"]?.ToString() ?? "");
        // Dates remain null when the row value is null.
        barcode.ProduceDate = billRow["FProduceDate"] == null
            ? null
            : Convert.ToDateTime(billRow["FProduceDate"]!);
        barcode.ExpiryDate = billRow["FExpiryDate"] == null
            ? null
            : Convert.ToDateTime(billRow["FExpiryDate"]!);
        // Customer fields come from FCustId; the FStockOrgId columns are not copied onto the
        // barcode.
        barcode.CustomerId = billRow["FCustId"]?.ToString() ?? "";
        barcode.CustomerNumber = billRow["FCustIdNumber"]?.ToString() ?? "";
        barcode.CustomerName = billRow["FCustIdName"]?.ToString() ?? "";
    }
}
