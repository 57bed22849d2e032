/*
 * Pages through the entry rows of the K3 Cloud form SAL_RETURNNOTICE and maps a chosen row onto a
 * barcode. PageAsync either queries by explicit combo ids or builds filters and an order from the
 * input, then hands the page to FillMadeCountAsync with the FID and FEntryID of each row.
 * NewBarcodeMapping depends on the aliases defined in PageAsync's field list, with the returning
 * customer standing in for the barcode's customer.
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
/// 销售-退货通知单（已废弃）
/// </summary>
[NonController]
[ApiDescriptionSettings("Erp K3 Cloud", Name = "SalReturnNotice", Module = "erp/k3Cloud", Order = 100)]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3CloudSalReturnNoticeService : K3CloudBaseService<K3CloudSalReturnNoticeInput>, IDynamicApiController, ITransient, IPrivateDependency
{
    public K3CloudSalReturnNoticeService(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Builds and runs one paged query; input.Page and input.PageSize go into the query unchanged.
    /// </summary>
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(
        K3CloudSalReturnNoticeInput input)
    {
        // The aliases here become the row keys read by NewBarcodeMapping. The entry id and
        // sequence are aliased to FEntryID and FEntrySeq, the same keys the other bill services
        // use.
        var qb = new QueryBillParam
        {
            FormId = "SAL_RETURNNOTICE",
            FieldKeys =
            [
                "FID",
                "FEntity_FENTRYID AS FEntryID",
                "FEntity_FSEQ AS FEntrySeq",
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
                "FRetcustId",
                "FRetcustId.FNumber AS FRetcustIdNumber",
                "FRetcustId.FName AS FRetcustIdName",
                "FPRODUCEDATE AS FProduceDate",
                "FExpiryDate AS FExpiryDate",
                "FRetorgId",
                "FRetorgId.FNumber AS FRetorgIdNumber",
                "FRetorgId.FName AS FRetorgIdName"
            ],
            PageNo = input.Page,
            PageSize = input.PageSize
        };

        SqlSugarPagedList<Dictionary<string, object>> result;
        // With combo ids present, the filters and ordering are skipped entirely, and FID plus
        // FEntity_FEntryID are passed as the header and entry keys.
        if (input.ComboIds.Count > 0)
        {
            result = await ComboIdsQuery(qb, input.ComboIds, "FID", "FEntity_FEntryID");
        }
        else
        {
            // Only non-blank strings and set dates add filters; all text criteria use Contains. An
            // input with nothing filled in lists every return notice.
            if (!string.IsNullOrWhiteSpace(input.BillNo))
                qb.Filters.Add(new QueryFilter("FBillNo", QueryType.Contains, input.BillNo));
            if (!string.IsNullOrWhiteSpace(input.MaterialIdNumber))
                qb.Filters.Add(new QueryFilter("FMaterialId.FNumber", QueryType.Contains, input.MaterialIdNumber));
            if (!string.IsNullOrWhiteSpace(input.MaterialIdName))
                qb.Filters.Add(new QueryFilter("FMaterialId.FName", QueryType.Contains, input.MaterialIdName));
            // Inclusive range. For example, DateBegin 1 May with DateEnd 31 May keeps bills dated
            // from the 1st through the 31st.
            if (input.DateBegin.HasValue)
                qb.Filters.Add(new QueryFilter("FDate", QueryType.GreaterThanOrEquals, input.DateBegin));
            if (input.DateEnd.HasValue)
                qb.Filters.Add(new QueryFilter("FDate", QueryType.LessThanOrEquals, input.DateEnd));
            // Customer and organisation filters target the returning customer FRetcustId and the
            // returning organisation FRetorgId.
            if (!string.IsNullOrWhiteSpace(input.RetcustIdNumber))
                qb.Filters.Add(new QueryFilter("FRetcustId.FNumber", QueryType.Contains, input.RetcustIdNumber));
            if (!string.IsNullOrWhiteSpace(input.RetcustIdName))
                qb.Filters.Add(new QueryFilter("FRetcustId.FName", QueryType.Contains, input.RetcustIdName));
            if (!string.IsNullOrWhiteSpace(input.RetorgIdNumber))
                qb.Filters.Add(new QueryFilter("FRetorgId.FNumber", QueryType.Contains, input.RetorgIdNumber));
            if (!string.IsNullOrWhiteSpace(input.RetorgIdName))
                qb.Filters.Add(new QueryFilter("FRetorgId.FName", QueryType.Contains, input.RetorgIdName));
            // An order chosen by the caller wins; otherwise rows come newest FID first.
            var order = GetOrderBy(input, qb.FieldKeys);
            qb.Orders.Add(order ?? new QueryOrder("FID", QueryOrderType.Desc));
            result = await PageQuery(qb, "FID", "FEntity_FEntryID");
        }

        // Runs after either branch, so combo-id lookups get the same treatment as filtered pages.
        await FillMadeCountAsync(result.Items, "SAL_RETURNNOTICE", u => u["FID"]?.ToString() ?? "",
            u => u["FEntryID"]?.ToString() ?? "");
        return result;
    }

    /// <summary>
    /// Copies one row onto the barcode after the base mapping. The barcode type is set to 发货码, and
    /// SourceBillKey records SAL_RETURNNOTICE.
    /// </summary>
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        base.NewBarcodeMapping(billRow, barcode);
        barcode.BarcodeType = BarcodeType.发货码;
        barcode.SourceBillKey = "SAL_RETURNNOTICE";
        barcode.SourceBillId = billRow["FID"]?.ToString() ?? "";
        barcode.SourceBillEntryId = billRow["FEntryID"]?.ToString() ?? "";
        barcode.SourceBillNo = billRow["FBillNo"]?.ToString() ?? "";
        barcode.SourceBillEntrySeq = billRow["FEntrySeq"]?.ToString() ?? "";
        barcode.MaterialId = billRow["FMaterialId"]?.ToString() ?? "";
        barcode.MaterialNumber = billRow["FMaterialIdNumber"]?.ToString() ?? "";
        barcode.MaterialName = billRow["FMaterialIdName"]?.ToString() ?? "";
        // Always empty, because no short number column is fetched.
        barcode.MaterialShortNumber = "";
        barcode.MaterialSpec = billRow["FMaterialIdSpecification"]?.ToString() ?? "";
        // A null quantity becomes 0 and null management flags become false through Convert; values
        // that cannot convert throw.
        barcode.Qty = Convert.ToDecimal(billRow["FQty"]!);
        barcode.UnitId = billRow["FUnitID"]?.ToString() ?? "";
        barcode.UnitNumber = billRow["FUnitIDNumber"]?.ToString() ?? "";
        barcode.UnitName = billRow["FUnitIDName"]?.ToString() ?? "";
        barcode.BatchNo = billRow["FLot_Text"]?.ToString() ?? "";
        barcode.IsBatchManage = Convert.ToBoolean(billRow["FMaterialIdIsBatchManage"]!);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FMaterialIdIsSNManage"]!);
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FMaterialIdIsKFPeriod"]!);
        // Null period and unit are replaced by 0 and an empty string before CalcExpPeriod combines
        // them.
        barcode.ExpPeriod = K3CloudClient.CalcExpPeriod(
            Convert.ToInt32(billRow["FMaterialIdExpPeriod"] ?? 0),
            billRow["FMaterialIdExpUnit"]?.ToString() ?? "");
        // A null date is kept as null, not converted.
        barcode.ProduceDate = billRow["FProduceDate"] == null
            ? null
            : Convert.ToDateTime(billRow["FProduceDate"]!);
        barcode.ExpiryDate = billRow["FExpiryDate"] == null
            ? null
            : Convert.ToDateTime(billRow["FExpiryDate"]!);
        // Customer fields are taken from the returning customer columns; the FRetorgId columns are
        // not copied onto the barcode.
        barcode.CustomerId = billRow["FRetcustId"]?.ToString() ?? "";
        barcode.CustomerNumber = billRow["FRetcustIdNumber"]?.ToString() ?? "";
        barcode.CustomerName = billRow["FRetcustIdName"]?.ToString() ?? "";
    }
}
