/*
 * Pages entry rows of ICMORptEntry whose ICMORpt header has transaction type 551 and status 1, and
 * turns a chosen row into a barcode record. It follows the same flow as the type-1 service:
 * optional SQL filters, FInterID DESC as the default order, PageQuery, then FillMadeCountAsync
 * with the matching type key. Unlike that service, it filters by workshop rather than supplier and
 * takes quantity and batch from different columns. Its mapping sets no stock, supplier or date
 * fields itself.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Erp.Barcode.K3Wise.Dto;
using Lanvirex.Application.Service;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Erp.Barcode.K3Wise;
/// <summary>
/// 生产任务汇报 K3Wise 服务
/// </summary>
[NonController]
[ApiDescriptionSettings("Erp K3 Wise", Name = "Bill551", Module = "erp/k3Wise", Order = 100)]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3WiseBill551Service : K3WiseBaseService<K3WiseBill551Input>, IDynamicApiController, ITransient
{
    public K3WiseBill551Service(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Only entries whose header has FTranType 551 and FStatus 1 are returned, and the caller's
    /// filter fragments are appended after those conditions. Bill number and date filters apply to
    /// the header t2, item filters to t6, and workshop filters to the department t5 joined through
    /// t2.FWorkShop.
    /// </summary>
    public override async Task<SqlSugarPagedList<Dictionary<string, dynamic>>> PageAsync(K3WiseBill551Input input)
    {
        //构建Where条件
        var whereString = "";
        // Each (Id, EntryId) pair becomes one OR branch, and an empty list adds no condition.
        whereString += input.ComboIds.Count == 0 ? "" : $"AND ({string.Join(" OR ",input.ComboIds.Select(o=>$"(t1.FInterID={o.Id} AND t1.FEntryID={o.EntryId})"))}) ";
        whereString += string.IsNullOrWhiteSpace(input.BillNo) ? "" : $"AND t2.FBillNo LIKE '%{input.BillNo.Replace("'", "''")}%' ";
        whereString += string.IsNullOrWhiteSpace(input.ItemNumber) ? "" : $"AND t6.FNumber LIKE '%{input.ItemNumber.Replace("'", "''")}%' ";
        whereString += string.IsNullOrWhiteSpace(input.ItemName) ? "" : $"AND t6.FName LIKE '%{input.ItemName.Replace("'", "''")}%' ";
        // Dates compare only yyyy-MM-dd against the header date, inclusive at both ends.
        whereString += input.DateBegin == null? "" : $"AND t2.FDate >= '{input.DateBegin:yyyy-MM-dd}' ";
        whereString += input.DateEnd == null? "" : $"AND t2.FDate <= '{input.DateEnd:yyyy-MM-dd}' ";
        whereString += string.IsNullOrWhiteSpace(input.SourceBillNo) ? "" : $"AND t1.FSourceBillNo LIKE '%{input.SourceBillNo.Replace("'", "''")}%' ";
        whereString += string.IsNullOrWhiteSpace(input.WorkShopNumber) ? "" : $"AND t5.FNumber LIKE '%{input.WorkShopNumber.Replace("'", "''")}%' ";
        whereString += string.IsNullOrWhiteSpace(input.WorkShopName) ? "" : $"AND t5.FName LIKE '%{input.WorkShopName.Replace("'", "''")}%' ";
        //构建排序条件
        var orderBy = GetOrderBy(input);
        // A blank sort falls back to the highest FInterID first.
        if (string.IsNullOrWhiteSpace(orderBy))
        {
            orderBy = "FInterID DESC";
        }
        //构建SQL语句
        var sql = $@"SELECT
    t1.FAuxQtyFinish,
    t1.FAuxQtyPass,
    t1.FAuxQtyStock,
    t1.FEntryID,
    t1.FGMPBatchNo AS FGmpBatchNo,
    t1.FICMORptInterID AS FIcmoRptInterID,
    --t1.FInspectionAuxQty, --Kis 没有此字段
    t1.FInterID,
    t1.FItemID,
    t1.FSourceBillNo,
    t1.FSourceEntryID,
    t1.FSourceTranType,
    t1.FSourceInterId,
    t1.FTeamID,
    t1.FWorkerID,
    --t1.FWorkShopID, --Kis 没有此字段
    t1.FUnitID,
    --t1.FAuxPropID, --Kis 没有此字段
    t2.FBillNo,
    t2.FCheckDate,
    t2.FDate,
    t2.FTranType,
    t2.FWorkShop,
    --t2.FRequesterID, --Kis 没有此字段
    t2.FBillerID,
    t2.FStatus,
    --t3.FName As FRequestName, --Kis 没有此字段
    t4.FName As FBillerName,
    t5.FNumber As FWorkshopNumber,
    t5.FName As FWorkshopName,
    t6.FNumber As FItemNumber,
    t6.FName As FItemName,
    t6.FShortNumber As FItemShortNumber,
    t6.FModel As FItemModel,
    t6.FErpClsID As FItemErpClsID,
    t6.FKFPeriod AS FKfPeriod,
    t6.FBatchManager,
    t6.FISKFPeriod AS FIsKfPeriod,
    t6.FIsSnManage,
    t6.FUnitGroupID,
    t7.FNumber As FUnitNumber,
    t7.FName As FUnitName,
    t7.FCoefficient As FUnitCoefficient,
    t8.FName
    --t9.FNumber As FAuxNumber, --Kis 没有此字段
    --t9.FName As FAuxName --Kis 没有此字段
FROM ICMORptEntry t1
    LEFT JOIN ICMORpt t2 ON (t2.FInterID = t1.FInterID)
    --LEFT JOIN t_User t3 ON (t3.FUserID = t2.FRequesterID)
    LEFT JOIN t_User t4 ON (t4.FUserID = t2.FBillerID)
    LEFT JOIN t_Department t5 ON (t5.FItemID = t2.FWorkShop)
    LEFT JOIN t_ICItem t6 ON (t6.FItemID = t1.FItemID)
    LEFT JOIN t_MeasureUnit t7 ON (t7.FMeasureUnitID = t1.FUnitID)
    LEFT JOIN t_User t8 ON (t8.FUserID = t1.FWorkerID)
    --LEFT JOIN t_AuxItem t9 ON (t9.FItemID = t1.FAuxPropID)
WHERE
    --(t1.FAuxQtyPass>t1.FAuxQtyStock) AND 
    (t2.FTranType=551) AND (t2.FStatus=1)
    {whereString}";
        //分页查询
        var pageList = PageQuery(sql, orderBy, input.PageSize, input.Page);
        //附加已生成条码数
        await FillMadeCountAsync(pageList.Items, "551", u => $"{u["FInterId"]}", u => $"{u["FEntryId"]}");
        // Counts are attached under bill type "551", which matches the WHERE clause and the
        // FTranType that NewBarcodeMapping stores as SourceBillKey.
        return pageList;
    }

    /// <summary>
    /// Builds a barcode from one PageAsync row after the base mapping has run, so these assignments
    /// take precedence.
    /// </summary>
    protected override void NewBarcodeMapping(Dictionary<string, dynamic> billRow, BarBarcode barcode)
    {
        base.NewBarcodeMapping(billRow, barcode);
        barcode.BarcodeType = BarcodeType.BusinessOrder;
        barcode.SourceBillKey = $"{billRow["FTranType"]}";
        barcode.SourceBillId = $"{billRow["FInterId"]}";
        barcode.SourceBillEntryId = $"{billRow["FEntryId"]}";
        barcode.SourceBillNo = $"{billRow["FBillNo"]}";
        barcode.MaterialId = $"{billRow["FItemId"]}";
        barcode.MaterialNumber = $"{billRow["FItemNumber"]}";
        barcode.MaterialName = $"{billRow["FItemName"]}";
        barcode.MaterialShortNumber = $"{billRow["FItemShortNumber"]}";
        barcode.MaterialSpec = $"{billRow["FItemModel"]}";
        // The quantity is taken from FAuxQtyPass rather than FAuxQtyFinish or FAuxQtyStock, and
        // null gives 0.
        barcode.Qty = Convert.ToDecimal(billRow["FAuxQtyPass"] ?? 0);
        barcode.UnitId = $"{billRow["FUnitId"]}";
        barcode.UnitNumber = $"{billRow["FUnitNumber"]}";
        barcode.UnitName = $"{billRow["FUnitName"]}";
        // The batch number comes from FGMPBatchNo, which is selected under the alias FGmpBatchNo.
        barcode.BatchNo = $"{billRow["FGmpBatchNo"]}";
        barcode.IsBatchManage = Convert.ToBoolean(billRow["FBatchManager"]);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FIsSnManage"]);
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FIsKfPeriod"]);
        barcode.ExpPeriod = Convert.ToInt32(billRow["FKfPeriod"] ?? 0);
        // The workshop id is the header's FWorkShop value, and its number and name come from the
        // department row joined on it.
        barcode.WorkShopId = $"{billRow["FWorkShop"]}";
        barcode.WorkShopNumber = $"{billRow["FWorkshopNumber"]}";
        barcode.WorkShopName = $"{billRow["FWorkshopName"]}";
        // The query selects no auxiliary property columns, so these fields are set to empty
        // strings explicitly instead of reading keys that the row does not contain.
        barcode.AuxPropId = "";
        barcode.AuxPropNumber = "";
        barcode.AuxPropName = "";
    }
}
