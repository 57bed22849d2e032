/*
 * Pages on-hand stock rows from the K3 Cloud STK_Inventory form and turns a chosen row into an
 * inventory barcode. PageAsync builds one field list whose AS aliases become the dictionary keys
 * of each returned row. It then either fetches given rows by combo id or builds filters and a sort
 * from the input. NewBarcodeMapping later reads those same aliases, so renaming an alias in one
 * place breaks the other. The class is marked NonController and Obsolete, so it is not exposed as
 * a route despite IDynamicApiController.
 */
using System;
using System.Threading.Tasks;
using Admin.NET.Core;
using Furion.DynamicApiController;
using Furion.DependencyInjection;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using Furion;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud;

/// <summary>
/// 即时库存查询接口
/// </summary>
[NonController]
[ApiDescriptionSettings("Erp K3 Cloud", Name = "StkInventory", Module = "erp/k3Cloud", Order = 100)]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3CloudStkInventoryService(IServiceProvider serviceProvider)
    : K3CloudBaseService<K3CloudStkInventoryInput>(serviceProvider), IDynamicApiController, ITransient
{
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3CloudStkInventoryInput input)
    {
        // FMaterialId is aliased from FMaterialId.FMasterId, and the page number and size pass
        // straight from the input to the query.
        var queryBillParam = new QueryBillParam
        {
            FormId = "STK_Inventory",
            FieldKeys = new List<string>
            {
                "FID",
                "FMaterialId.FMasterId AS FMaterialId",
                "FMaterialId.FNumber AS FMaterialIdNumber",
                "FMaterialId.FName AS FMaterialIdName",
                "FMaterialId.FSpecification AS FMaterialIdSpecification",
                "FQty",
                "FStockUnitId",
                "FStockUnitId.FNumber AS FStockUnitIdNumber",
                "FStockUnitId.FName AS FStockUnitIdName",
                "FBaseQty",
                "FBaseUnitId",
                "FBaseUnitId.FNumber AS FBaseUnitIdNumber",
                "FBaseUnitId.FName AS FBaseUnitIdName",
                "FLot.FNumber AS FLot_Text",
                "FMaterialId.FIsBatchManage AS FMaterialIdIsBatchManage",
                "FMaterialId.FIsKFPeriod AS FMaterialIdIsKFPeriod",
                "FMaterialId.FIsSNManage AS FMaterialIdIsSNManage",
                "FMaterialId.FExpPeriod AS FMaterialIdExpPeriod",
                "FMaterialId.FExpUnit AS FMaterialIdExpUnit",
                "FProduceDate",
                "FExpiryDate",
                "FStockId",
                "FStockId.FNumber AS FStockIdNumber",
                "FStockId.FName AS FStockIdName",
                "FStockLocId",
                "FStockLocId.FNumber AS FStockLocIdNumber",
                "FStockLocId.FName AS FStockLocIdName",
                "FAuxPropId",
                "FAuxPropId.FNumber AS FAuxPropIdNumber",
                "FAuxPropId.FName AS FAuxPropIdName",
                "FStockOrgId",
                "FStockOrgId.FNumber AS FStockOrgIdNumber",
                "FStockOrgId.FName AS FStockOrgIdName",
            },
            PageNo = input.Page,
            PageSize = input.PageSize,
        };

        SqlSugarPagedList<Dictionary<string, object>> pageResult;
        // When combo ids are given, rows are fetched by those ids through ComboIdsQuery, and none
        // of the filters or the sort below are added.
        if (input.ComboIds.Count > 0)
        {
            pageResult = await ComboIdsQuery(queryBillParam, input.ComboIds);
        }
        else
        {
            // 过滤条件 基本
            queryBillParam.Filters.Add(new QueryFilter("FBaseQty", QueryType.GreaterThan, 0));

            // 过滤条件 输入过滤
            if (!string.IsNullOrWhiteSpace(input.MaterialIdNumber))
                queryBillParam.Filters.Add(new QueryFilter("FMaterialId.FNumber", QueryType.Contains, input.MaterialIdNumber));
            // Every text filter is a Contains match added only for non-blank input. For example,
            // MaterialIdNumber "A1" and MaterialIdName "bolt" with nothing else set send three
            // filters: FBaseQty above zero, number containing "A1" and name containing "bolt".
            if (!string.IsNullOrWhiteSpace(input.MaterialIdName))
                queryBillParam.Filters.Add(new QueryFilter("FMaterialId.FName", QueryType.Contains, input.MaterialIdName));
            if (!string.IsNullOrWhiteSpace(input.BatchNo))
                queryBillParam.Filters.Add(new QueryFilter("FLot.FNumber", QueryType.Contains, input.BatchNo));
            // Date bounds are inclusive, and giving only a begin or only an end leaves the range
            // open on the other side.
            if (input.ProduceDateBegin != null)
                queryBillParam.Filters.Add(new QueryFilter("FProduceDate", QueryType.GreaterThanOrEquals, input.ProduceDateBegin));
            if (input.ProduceDateEnd != null)
                queryBillParam.Filters.Add(new QueryFilter("FProduceDate", QueryType.LessThanOrEquals, input.ProduceDateEnd));
            if (input.ExpiryDateBegin != null)
                queryBillParam.Filters.Add(new QueryFilter("FExpiryDate", QueryType.GreaterThanOrEquals, input.ExpiryDateBegin));
            if (input.ExpiryDateEnd != null)
                queryBillParam.Filters.Add(new QueryFilter("FExpiryDate", QueryType.LessThanOrEquals, input.ExpiryDateEnd));
            if (!string.IsNullOrWhiteSpace(input.StockNumber))
                queryBillParam.Filters.Add(new QueryFilter("FStockId.FNumber", QueryType.Contains, input.StockNumber));
            if (!string.IsNullOrWhiteSpace(input.StockName))
                queryBillParam.Filters.Add(new QueryFilter("FStockId.FName", QueryType.Contains, input.StockName));
            if (!string.IsNullOrWhiteSpace(input.StockLocNumber))
                queryBillParam.Filters.Add(new QueryFilter("FStockLocId.FNumber", QueryType.Contains, input.StockLocNumber));
            if (!string.IsNullOrWhiteSpace(input.StockLocName))
                queryBillParam.Filters.Add(new QueryFilter("FStockLocId.FName", QueryType.Contains, input.StockLocName));
            if (!string.IsNullOrWhiteSpace(input.AuxPropNumber))
                queryBillParam.Filters.Add(new QueryFilter("FAuxPropId.FNumber", QueryType.Contains, input.AuxPropNumber));
            if (!string.IsNullOrWhiteSpace(input.AuxPropName))
                queryBillParam.Filters.Add(new QueryFilter("FAuxPropId.FName", QueryType.Contains, input.AuxPropName));
            if (!string.IsNullOrWhiteSpace(input.StockOrgIdNumber))
                queryBillParam.Filters.Add(new QueryFilter("FStockOrgId.FNumber", QueryType.Contains, input.StockOrgIdNumber));
            if (!string.IsNullOrWhiteSpace(input.StockOrgIdName))
                queryBillParam.Filters.Add(new QueryFilter("FStockOrgId.FName", QueryType.Contains, input.StockOrgIdName));

            // 排序条件
            var queryOrder = GetOrderBy(input, queryBillParam.FieldKeys);
            // When GetOrderBy, given the input and the field list, returns null, rows fall back to
            // material number order.
            queryBillParam.Orders.Add(queryOrder ?? new QueryOrder("FMaterialId.FNumber"));

            // 发起查询
            pageResult = await PageQuery(queryBillParam);
        }

        // Both branches return a page of alias-keyed dictionaries, and nothing is turned into
        // barcodes here.
        return pageResult;
    }

    /// <summary>
    /// Fills a barcode from one row returned by PageAsync or ComboIdsQuery, keyed by the aliases in
    /// the field list. The dictionary indexer throws KeyNotFoundException if an alias is missing
    /// from the row.
    /// </summary>
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        // The base mapping runs first, so the assignments below overwrite whatever it set for the
        // same properties.
        base.NewBarcodeMapping(billRow, barcode);

        // 设置一些属性
        barcode.BarcodeType = BarcodeType.Inventory;
        // Null text fields become empty strings rather than null.
        barcode.MaterialId = billRow["FMaterialId"]?.ToString() ?? "";
        barcode.MaterialNumber = billRow["FMaterialIdNumber"]?.ToString() ?? "";
        barcode.MaterialName = billRow["FMaterialIdName"]?.ToString() ?? "";
        // The short number is set empty here because the field list carries no such field.
        barcode.MaterialShortNumber = "";
        barcode.MaterialSpec = billRow["FMaterialIdSpecification"]?.ToString() ?? "";
        // Quantity comes from FQty in the stock unit, matching the stock unit fields below, and
        // not from the FBaseQty used in the filter. Convert.ToDecimal turns a null into 0.
        barcode.Qty = Convert.ToDecimal(billRow["FQty"]);
        barcode.UnitId = billRow["FStockUnitId"]?.ToString() ?? "";
        barcode.UnitNumber = billRow["FStockUnitIdNumber"]?.ToString() ?? "";
        barcode.UnitName = billRow["FStockUnitIdName"]?.ToString() ?? "";
        barcode.BatchNo = billRow["FLot_Text"]?.ToString() ?? "";
        // Convert.ToBoolean reads a null flag as false.
        barcode.IsBatchManage = Convert.ToBoolean(billRow["FMaterialIdIsBatchManage"]);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FMaterialIdIsSNManage"]);
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FMaterialIdIsKFPeriod"]);
        // A missing period becomes 0 and a missing unit an empty string before both go to
        // CalcExpPeriod.
        barcode.ExpPeriod = K3CloudClient.CalcExpPeriod(Convert.ToInt32(billRow["FMaterialIdExpPeriod"] ?? 0), billRow["FMaterialIdExpUnit"]?.ToString() ?? "");
        // Dates stay null when the row has none, instead of falling back to a default date.
        barcode.ProduceDate = billRow["FProduceDate"] != null ? Convert.ToDateTime(billRow["FProduceDate"]) : null;
        barcode.ExpiryDate = billRow["FExpiryDate"] != null ? Convert.ToDateTime(billRow["FExpiryDate"]) : null;
        barcode.StockId = billRow["FStockId"]?.ToString() ?? "";
        barcode.StockNumber = billRow["FStockIdNumber"]?.ToString() ?? "";
        barcode.StockName = billRow["FStockIdName"]?.ToString() ?? "";
        barcode.StockLocId = billRow["FStockLocId"]?.ToString() ?? "";
        barcode.StockLocNumber = billRow["FStockLocIdNumber"]?.ToString() ?? "";
        barcode.StockLocName = billRow["FStockLocIdName"]?.ToString() ?? "";
        barcode.AuxPropId = billRow["FAuxPropId"]?.ToString() ?? "";
        barcode.AuxPropNumber = billRow["FAuxPropIdNumber"]?.ToString() ?? "";
        barcode.AuxPropName = billRow["FAuxPropIdName"]?.ToString() ?? "";
        // Each barcode mapped here is marked as in stock.
        barcode.IsInStock = true;
    }
}
