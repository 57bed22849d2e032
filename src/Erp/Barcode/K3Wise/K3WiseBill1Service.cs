/*
 * Pages stock bill entry rows whose header has transaction type 1, and turns a chosen row into a
 * barcode record. PageAsync builds optional filters as SQL text and joins each entry to its bill
 * header, item, unit, auxiliary property, supplier, stock, location, department, user and employee
 * tables. It then pages the result through PageQuery and annotates the rows through
 * FillMadeCountAsync. NewBarcodeMapping later reads those rows by the column aliases of the
 * SELECT, so renaming an alias there must be matched in the mapping. The filter, ordering and
 * paging helpers come from K3WiseBaseService.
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
/// 外购入库 K3Wise 服务
/// </summary>
[NonController]
[ApiDescriptionSettings("Erp K3 Wise", Name = "Bill1", Module = "erp/k3Wise", Order = 100)]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3WiseBill1Service : K3WiseBaseService<K3WiseBill1Input>, IDynamicApiController, ITransient
{
    public K3WiseBill1Service(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Each non-empty filter adds its own "AND ... " fragment, with a trailing space, after the
    /// fixed transaction-type condition, so with no filters every type-1 entry is returned. Text
    /// filters are substring LIKE matches. ComboIds is read directly and so must not be null.
    /// </summary>
    public override async Task<SqlSugarPagedList<Dictionary<string, dynamic>>> PageAsync(K3WiseBill1Input input)
    {
        //构建Where条件
        var whereString = "";
        // Each combo selects one entry by bill id and entry id. For example, {Id 5, EntryId 1} and
        // {Id 5, EntryId 2} give AND ((t1.FInterID=5 AND t1.FEntryID=1) OR (t1.FInterID=5 AND
        // t1.FEntryID=2)). An empty list adds no restriction rather than matching nothing.
        whereString += input.ComboIds.Count == 0 ? "" : $"AND ({string.Join(" OR ", input.ComboIds.Select(o => $"(t1.FInterID={o.Id} AND t1.FEntryID={o.EntryId})"))}) ";
        // Doubling each single quote keeps the input inside the string literal, so A'B becomes
        // '%A''B%'.
        whereString += string.IsNullOrWhiteSpace(input.BillNo) ? "" : $"AND t6.FBillNo LIKE '%{input.BillNo.Replace("'", "''")}%' ";
        whereString += string.IsNullOrWhiteSpace(input.ItemNumber) ? "" : $"AND t4.FNumber LIKE '%{input.ItemNumber.Replace("'", "''")}%' ";
        whereString += string.IsNullOrWhiteSpace(input.ItemName) ? "" : $"AND t4.FName LIKE '%{input.ItemName.Replace("'", "''")}%' ";
        // Only the date part of DateBegin and DateEnd is written, as yyyy-MM-dd, and both bounds
        // are inclusive comparisons against the header date t6.FDate.
        whereString += input.DateBegin == null ? "" : $"AND t6.FDate >= '{input.DateBegin:yyyy-MM-dd}' ";
        whereString += input.DateEnd == null ? "" : $"AND t6.FDate <= '{input.DateEnd:yyyy-MM-dd}' ";
        whereString += string.IsNullOrWhiteSpace(input.SourceBillNo) ? "" : $"AND t1.FSourceBillNo LIKE '%{input.SourceBillNo.Replace("'", "''")}%' ";
        whereString += string.IsNullOrWhiteSpace(input.SupplyNumber) ? "" : $"AND t14.FNumber LIKE '%{input.SupplyNumber.Replace("'", "''")}%' ";
        whereString += string.IsNullOrWhiteSpace(input.SupplyName) ? "" : $"AND t14.FName LIKE '%{input.SupplyName.Replace("'", "''")}%' ";
        //构建排序条件
        var orderBy = GetOrderBy(input);
        // When the caller gives no sort, the highest FInterID comes first.
        if (string.IsNullOrWhiteSpace(orderBy))
        {
            orderBy = "FInterID DESC";
        }
        //构建SQL语句
        var sql = $@"SELECT
    t1.FInterID AS Fid,
    t1.FInterID,
    t1.FAuxCommitQty,
    t1.FCommitQty,
    t1.FEntryID,
    t1.FItemID,
    t1.FMapNumber,
    t1.FMapName,
    t1.FAuxPropID,
    t1.FAuxQtyMust,
    t1.FAuxQty,
    t1.FQtyMust,
    t1.FQty,
    t1.FBatchNo,
    t1.FKFDate AS FKfDate,
    t1.FKFPeriod AS FKfPeriod,
    t1.FPeriodDate,
    t1.FUnitID,
    t1.FDCStockID As FStockID,
    t1.FDCSPID As FSpID,
    t1.FSecCoefficient,
    t1.FSnListID,
    t1.FNote,
    t1.FContractBillNo,
    t1.FContractInterID,
    t1.FContractEntryID,
    t1.FClientOrderNo,
    t1.FClientEntryID,
    t1.FSourceTranType,
    t1.FSourceBillNo,
    t1.FSourceInterId,
    t1.FSourceEntryID,
    t1.FSecCommitQty,
    t1.FSecQty,
    t1.FSecQtyMust,
    t2.FNumber As FSpNumber,
    t2.FName As FSpName,
    t3.FNumber As FUnitNumber,
    t3.FName As FUnitName,
    t3.FCoefficient As FUnitCoefficient,
    t3.FUnitGroupID,
    t4.FNumber As FItemNumber,
    t4.FName As FItemName,
    t4.FShortNumber As FItemShortNumber,
    t4.FAlias As FItemAlias,
    t4.FHelpCode As FItemHelpCode,
    t4.FModel As FItemModel,
    t4.FBatchManager,
    t4.FISKFPeriod AS FIsKfPeriod,
    t4.FKFPeriod As FItemKfPeriod,
    t4.FIsSnManage,
    t4.FAuxClassID As FItemAuxClassID,
    t4.FUnitGroupID As FItemUnitGroupID,
    t5.FNumber As FAuxPropNumber,
    t5.FName As FAuxPropName,
    t5.FItemClassID As FAuxPropClassID,
    t6.FTranType,
    t6.FBillNo,
    t6.FSManagerID,
    t6.FROB AS FRob,
    t6.FBillerID,
    t6.FSupplyID,
    t6.FDeptID,
    t6.FFManagerID,
    t6.FEmpID,
    t6.FPosterID,
    t6.FManagerID,
    t6.FPOOrdBillNo AS FPoOrdBillNo,
    t6.FDate,
    t6.FCheckerID,
    t6.FCheckDate,
    t6.FStatus As FBillStatus,
    t6.FCancellation,
    t6.FExplanation,
    t7.FNumber As FManagerNumber,
    t7.FName As FManagerName,
    t8.FName As FPosterName,
    t9.FNumber As FEmpNumber,
    t9.FName As FEmpName,
    t10.FNumber As FFManagerNumber,
    t10.FName As FFManagerName,
    t11.FName As FBillerName,
    t12.FNumber As FSManagerNumber,
    t12.FName As FSManagerName,
    t13.FName As FCheckerName,
    t14.FNumber As FSupplyNumber,
    t14.FName As FSupplyName,
    t15.FNumber As FDeptNumber,
    t15.FName As FDeptName,
    t16.FNumber As FStockNumber,
    t16.FName As FStockName
FROM ICStockBillEntry t1
    LEFT JOIN t_StockPlace t2 ON (t2.FSPID = t1.FDCSPID)
    LEFT JOIN t_MeasureUnit t3 ON (t3.FMeasureUnitID = t1.FUnitID)
    LEFT JOIN t_ICItem t4 ON (t4.FItemID = t1.FItemID)
    LEFT JOIN t_AuxItem t5 ON (t5.FItemID = t1.FAuxPropID AND t5.FItemClassID = t4.FAuxClassID)
    LEFT JOIN ICStockBill t6 ON (t6.FInterID = t1.FInterID)
    LEFT JOIN t_Emp t7 ON (t7.FItemID = t6.FManagerID)
    LEFT JOIN t_User t8 ON (t8.FUserID = t6.FPosterID)
    LEFT JOIN t_Emp t9 ON (t9.FItemID = t6.FEmpID)
    LEFT JOIN t_Emp t10 ON (t10.FItemID = t6.FFManagerID)
    LEFT JOIN t_User t11 ON (t11.FUserID = t6.FBillerID)
    LEFT JOIN t_Emp t12 ON (t12.FItemID = t6.FSManagerID)
    LEFT JOIN t_User t13 ON (t13.FUserID = t6.FCheckerID)
    LEFT JOIN t_Supplier t14 ON (t14.FItemID = t6.FSupplyID)
    LEFT JOIN t_Department t15 ON (t15.FItemID = t6.FDeptID)
    LEFT JOIN t_Stock t16 ON (t16.FItemID = t1.FDCStockID)
WHERE
    (t6.FTranType = 1)
    {whereString}";
        //分页查询
        var pageList = PageQuery(sql, orderBy, input.PageSize, input.Page);
        //附加已生成条码数
        await FillMadeCountAsync(pageList.Items, "1", u => $"{u["FInterId"]}", u => $"{u["FEntryId"]}");
        // The bill type "1" passed to FillMadeCountAsync equals the FTranType fixed in the WHERE
        // clause and the SourceBillKey that NewBarcodeMapping stores. Its entries are keyed by
        // FInterId and FEntryId, the same values stored as SourceBillId and SourceBillEntryId.
        return pageList;
    }

    /// <summary>
    /// Fills a barcode from one row produced by PageAsync. The base mapping runs first, so these
    /// assignments win over any field it also sets. An interpolated field turns a null column into
    /// an empty string rather than failing.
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
        // The quantity comes from the auxiliary-unit quantity FAuxQty, and a null value becomes 0.
        barcode.Qty = Convert.ToDecimal(billRow["FAuxQty"] ?? 0);
        barcode.UnitId = $"{billRow["FUnitId"]}";
        barcode.UnitNumber = $"{billRow["FUnitNumber"]}";
        barcode.UnitName = $"{billRow["FUnitName"]}";
        barcode.BatchNo = $"{billRow["FBatchNo"]}";
        // Convert.ToBoolean yields false for a null flag, so when no item row joins, the item
        // counts as neither batch, serial nor shelf-life managed.
        barcode.IsBatchManage = Convert.ToBoolean(billRow["FBatchManager"]);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FIsSnManage"]);
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FIsKfPeriod"]);
        barcode.ExpPeriod = Convert.ToInt32(billRow["FKfPeriod"] ?? 0);
        // The production and expiry dates stay null when the entry has none, instead of defaulting
        // to some date.
        barcode.ProduceDate = billRow["FKfDate"] != null ? Convert.ToDateTime(billRow["FKfDate"]) : null;
        barcode.ExpiryDate = billRow["FPeriodDate"] != null ? Convert.ToDateTime(billRow["FPeriodDate"]) : null;
        barcode.SupplierId = $"{billRow["FSupplyId"]}";
        barcode.SupplierNumber = $"{billRow["FSupplyNumber"]}";
        barcode.SupplierName = $"{billRow["FSupplyName"]}";
        // The stock and location ids come from the FDCStockID and FDCSPID columns, which the
        // SELECT aliases as FStockID and FSpID.
        barcode.StockId = $"{billRow["FStockId"]}";
        barcode.StockNumber = $"{billRow["FStockNumber"]}";
        barcode.StockName = $"{billRow["FStockName"]}";
        barcode.StockLocId = $"{billRow["FSpId"]}";
        barcode.StockLocNumber = $"{billRow["FSpNumber"]}";
        barcode.StockLocName = $"{billRow["FSpName"]}";
        barcode.AuxPropId = $"{billRow["FAuxPropID"]}";
        barcode.AuxPropNumber = $"{billRow["FAuxPropNumber"]}";
        barcode.AuxPropName = $"{billRow["FAuxPropName"]}";
    }
}
