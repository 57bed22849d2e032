/*
 * Lists production order lines (form PRD_MO) from K3 Cloud and maps a selected line onto barcode
 * fields. PageAsync fetches explicit header/entry id pairs through ComboIdsQuery when any are
 * given. Otherwise it adds optional filters and an order and calls PageQuery, keyed on FID and
 * FTreeEntity_FEntryID. Either way, the resulting page goes to FillMadeCountAsync under the PRD_MO
 * key. NewBarcodeMapping reads rows by the aliases in the field list, so the list and the mapping
 * must stay in step.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Microsoft.AspNetCore.Mvc;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud;

/// <summary>
/// Erp K3 Cloud 生产订单服务（旧架构，已废弃）
/// </summary>
[ApiDescriptionSettings(new[] { "Erp K3 Cloud" }, Name = "PrdMo", Module = "erp/k3Cloud", Order = 100)]
[NonController]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3CloudPrdMoService(IServiceProvider serviceProvider) : K3CloudBaseService<K3CloudPrdMoInput>(serviceProvider), ITransient
{
    /// <summary>
    /// 分页查询 Erp 生产订单
    /// </summary>
    /// <param name="input">查询条件，传入的是 接口约定的中文键值对 而不是 英文键值对，主键 FieldKey 必须要填写</param>
    /// <returns>金蝶 PrdMo 对象的英文键值对，相当于自定义金蝶对象实体类</returns>
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3CloudPrdMoInput input)
    {
        // The entry id and sequence come from FTreeEntity and are aliased to FEntryID and
        // FEntrySeq, so each row stands for one order line. No production or expiry date is
        // selected here.
        var queryParam = new QueryBillParam
        {
            FormId = "PRD_MO", // 表单ID
            // 查询字段
            FieldKeys =
            [
                "FID", // 主键
                "FTreeEntity_FEntryID AS FEntryID", // 行id
                "FTreeEntity_FSeq AS FEntrySeq", // 行号
                "FBillNo", // 单号
                "FDate", // 日期
                "FMaterialId.FMasterId AS FMaterialId", // 物料Id
                "FMaterialId.FNumber AS FMaterialIdNumber", // 物料代码
                "FMaterialId.FName AS FMaterialIdName", // 物料名称
                "FMaterialId.FSpecification AS FMaterialIdSpecification", // 规格版本
                "FQty", // 数量
                "FUnitId", // 单位Id
                "FUnitId.FNumber AS FUnitIdNumber", // 单位代码
                "FUnitId.FName AS FUnitIdName", // 单位名称
                "FLot.FNumber AS FLot_Text", // 批号
                // 物料完整信息
                "FMaterialId.FIsBatchManage AS FMaterialIdIsBatchManage",
                "FMaterialId.FIsKFPeriod AS FMaterialIdIsKFPeriod",
                "FMaterialId.FIsSNManage AS FMaterialIdIsSNManage",
                "FMaterialId.FExpPeriod AS FMaterialIdExpPeriod",
                "FMaterialId.FExpUnit AS FMaterialIdExpUnit",
                // 生产订单完整信息
                "FWorkShopID", "FWorkShopID.FNumber AS FWorkShopIDNumber", "FWorkShopID.FName AS FWorkShopIDName",
                // 组织
                "FStockInOrgId", "FStockInOrgId.FNumber AS FStockInOrgIdNumber", "FStockInOrgId.FName AS FStockInOrgIdName",
            ],
            PageNo = input.Page, PageSize = input.PageSize
        };

        // Set by exactly one of the two branches below before the made-count step runs.
        SqlSugarPagedList<Dictionary<string, object>> rows;
        // 查询条件
        if (input.ComboIds.Count > 0)
        {
            // With explicit ComboIds, the input's filters and GetOrderBy are bypassed. Lines are
            // identified by FID plus FTreeEntity_FEntryID, the server-side entry key rather than
            // its FEntryID alias.
            rows = await ComboIdsQuery(queryParam, input.ComboIds, "FID", "FTreeEntity_FEntryID");
        }
        else
        {
            // Each string filter is added only when non-blank and matches by substring against the
            // dotted server path, not the row alias.
            if (!string.IsNullOrWhiteSpace(input.BillNo))
                queryParam.Filters.Add(new QueryFilter("FBillNo", QueryType.Contains, input.BillNo));
            if (!string.IsNullOrWhiteSpace(input.MaterialIdNumber))
                queryParam.Filters.Add(new QueryFilter("FMaterialId.FNumber", QueryType.Contains, input.MaterialIdNumber));
            if (!string.IsNullOrWhiteSpace(input.MaterialIdName))
                queryParam.Filters.Add(new QueryFilter("FMaterialId.FName", QueryType.Contains, input.MaterialIdName));
            // The two date bounds are inclusive and optional. Using the same value for both keeps
            // only orders dated exactly that value.
            if (input.DateBegin != null)
                queryParam.Filters.Add(new QueryFilter("FDate", QueryType.GreaterThanOrEquals, input.DateBegin));
            if (input.DateEnd != null)
                queryParam.Filters.Add(new QueryFilter("FDate", QueryType.LessThanOrEquals, input.DateEnd));
            // Workshop filters target the FWorkShopID reference's code and name paths.
            if (!string.IsNullOrWhiteSpace(input.WorkShopIdNumber))
                queryParam.Filters.Add(new QueryFilter("FWorkShopID.FNumber", QueryType.Contains, input.WorkShopIdNumber));
            if (!string.IsNullOrWhiteSpace(input.WorkShopIdName))
                queryParam.Filters.Add(new QueryFilter("FWorkShopID.FName", QueryType.Contains, input.WorkShopIdName));

            // 组织
            if (!string.IsNullOrWhiteSpace(input.StockInOrgIdNumber))
                queryParam.Filters.Add(new QueryFilter("FStockInOrgId.FNumber", QueryType.Contains, input.StockInOrgIdNumber));
            // Stock-in organization filters are likewise skipped when blank and otherwise match by
            // substring.
            if (!string.IsNullOrWhiteSpace(input.StockInOrgIdName))
                queryParam.Filters.Add(new QueryFilter("FStockInOrgId.FName", QueryType.Contains, input.StockInOrgIdName));

            // 查询排序
            var orderByCol = GetOrderBy(input, queryParam.FieldKeys);
            // Without a sort from GetOrderBy, rows are ordered by FID descending.
            queryParam.Orders.Add(orderByCol ?? new QueryOrder("FID", QueryOrderType.Desc));

            // 服务器执行查询返回
            rows = await PageQuery(queryParam, "FID", "FTreeEntity_FEntryID");
        }

        // 可做数量计算
        await FillMadeCountAsync(rows.Items, "PRD_MO", u => u["FID"]?.ToString() ?? "", u => u["FEntryID"]?.ToString() ?? "");
        // Rows are returned after FillMadeCountAsync has been given rows.Items with the PRD_MO
        // key. Rows are keyed by alias, so its selectors read the FID and FEntryID keys.
        return rows;
    }
    
    // Copies one order-line row onto a barcode after the base mapping. A key missing from the row
    // dictionary makes the indexer throw KeyNotFoundException, so each key here must appear in the
    // PageAsync field list.
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        base.NewBarcodeMapping(billRow, barcode);
        // Resets BarcodeType to the enum's zero value after the base mapping.
        barcode.BarcodeType = default(BarcodeType);
        // The form key plus the bill and entry ids link the barcode to a single order line.
        barcode.SourceBillKey = "PRD_MO";
        barcode.SourceBillId = billRow["FID"]?.ToString() ?? "";
        barcode.SourceBillEntryId = billRow["FEntryID"]?.ToString() ?? "";
        barcode.SourceBillNo = billRow["FBillNo"]?.ToString() ?? "";
        barcode.SourceBillEntrySeq = billRow["FEntrySeq"]?.ToString() ?? "";
        barcode.MaterialId = billRow["FMaterialId"]?.ToString() ?? "";
        barcode.MaterialNumber = billRow["FMaterialIdNumber"]?.ToString() ?? "";
        barcode.MaterialName = billRow["FMaterialIdName"]?.ToString() ?? "";
        // No short material number is queried, so it stays empty.
        barcode.MaterialShortNumber = "";
        barcode.MaterialSpec = billRow["FMaterialIdSpecification"]?.ToString() ?? "";
        // The order quantity comes from FQty. A null value becomes 0 through Convert.ToDecimal,
        // and a non-numeric value throws.
        barcode.Qty = Convert.ToDecimal(billRow["FQty"]);
        barcode.UnitId = billRow["FUnitId"]?.ToString() ?? "";
        barcode.UnitNumber = billRow["FUnitIdNumber"]?.ToString() ?? "";
        barcode.UnitName = billRow["FUnitIdName"]?.ToString() ?? "";
        barcode.BatchNo = billRow["FLot_Text"]?.ToString() ?? "";
        // A null flag converts to false, so an unset material flag counts as not set.
        barcode.IsBatchManage = Convert.ToBoolean(billRow["FMaterialIdIsBatchManage"]);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FMaterialIdIsSNManage"]);
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FMaterialIdIsKFPeriod"]);
        // A null period becomes 0 and a null unit becomes an empty string before both reach
        // K3CloudClient.CalcExpPeriod.
        barcode.ExpPeriod = K3CloudClient.CalcExpPeriod(Convert.ToInt32(billRow["FMaterialIdExpPeriod"] ?? 0), billRow["FMaterialIdExpUnit"]?.ToString() ?? "");
        // The order query selects no production or expiry date, so both are explicitly null on the
        // barcode.
        barcode.ProduceDate = null;
        barcode.ExpiryDate = null;
        // Workshop values are read under the FWorkShopID key and its aliases from the field list.
        barcode.WorkShopId = billRow["FWorkShopID"]?.ToString() ?? "";
        barcode.WorkShopNumber = billRow["FWorkShopIDNumber"]?.ToString() ?? "";
        barcode.WorkShopName = billRow["FWorkShopIDName"]?.ToString() ?? "";
    }
}
