/*
 * Lists purchase order entries (bill type 71) from the K3 Wise tables and turns a chosen entry row
 * into a barcode record. PageAsync joins each POOrderEntry row to its POOrder header and lookup
 * tables, filters by the optional input fields and sorts. It pages the result with PageQuery, then
 * passes the page's rows to FillMadeCountAsync, keyed by bill type "71" and each row's FInterId
 * and FEntryId. NewBarcodeMapping reads those same row keys to fill a BarBarcode after the base
 * mapping has run.
 */
namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// 采购订单-Erp服务
/// </summary>
[NonController]
[ApiDescriptionSettings("Erp K3 Wise", Name = "Bill71", Module = "erp/k3Wise", Order = 100)]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3WiseBill71Service : K3WiseBaseService<K3WiseBill71Input>, ITransient
{
    public K3WiseBill71Service(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <inheritdoc />
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3WiseBill71Input input)
    {
        #region 构建WhereSql
        string whereSql = "";
        // Selected entries become an OR of (header id, entry id) pairs. For example, ComboIds
        // {(1001,1),(1001,2)} gives "AND ((t1.FInterID=1001 AND t1.FEntryID=1) OR
        // (t1.FInterID=1001 AND t1.FEntryID=2)) ". An empty list adds no condition, so every
        // matching entry is returned.
        whereSql += input.ComboIds.Count == 0 ? "" : "AND (" + string.Join(" OR ", input.ComboIds.Select(o => $"(t1.FInterID={o.Id} AND t1.FEntryID={o.EntryId})")) + ") ";
        // Text filters match anywhere in the column through LIKE '%value%'. Single quotes in the
        // value are doubled so the literal stays closed, so O'Brien is written as O''Brien. Each
        // fragment starts with AND and ends with a space so the fragments can be chained after the
        // fixed WHERE clause.
        whereSql += string.IsNullOrWhiteSpace(input.BillNo) ? "" : "AND t2.FBillNo LIKE '%" + input.BillNo.Replace("'", "''") + "%' ";
        whereSql += string.IsNullOrWhiteSpace(input.ItemNumber) ? "" : "AND t10.FNumber LIKE '%" + input.ItemNumber.Replace("'", "''") + "%' ";
        whereSql += string.IsNullOrWhiteSpace(input.ItemName) ? "" : "AND t10.FName LIKE '%" + input.ItemName.Replace("'", "''") + "%' ";
        // Dates are written as yyyy-MM-dd with no time part, so the end bound compares against the
        // start of that day.
        whereSql += input.DateBegin == null ? "" : $"AND t2.FDate >= '{input.DateBegin:yyyy-MM-dd}' ";
        whereSql += input.DateEnd == null ? "" : $"AND t2.FDate <= '{input.DateEnd:yyyy-MM-dd}' ";
        whereSql += string.IsNullOrWhiteSpace(input.SourceBillNo) ? "" : "AND t1.FSourceBillNo LIKE '%" + input.SourceBillNo.Replace("'", "''") + "%' ";
        whereSql += string.IsNullOrWhiteSpace(input.SupplyNumber) ? "" : "AND t5.FNumber LIKE '%" + input.SupplyNumber.Replace("'", "''") + "%' ";
        whereSql += string.IsNullOrWhiteSpace(input.SupplyName) ? "" : "AND t5.FName LIKE '%" + input.SupplyName.Replace("'", "''") + "%' ";

        // When the input gives no sort, newest header ids come first; PageQuery needs an order to
        // page by.
        var orderByStr = GetOrderBy(input);
        if (string.IsNullOrWhiteSpace(orderByStr))
        {
            orderByStr = "FInterID DESC";
        }
        #endregion 构建WhereSql

        # region 构建表SQL语句
        // The query starts from the entry table, so each result row is one order line. LEFT JOINs
        // keep an entry even when a lookup such as manager, checker or unit is missing, leaving
        // those columns null. The WHERE test on t2.FTranType still drops entries that have no
        // header row, because a null never equals 71. Headers with FStatus 3 are left out. The
        // auxiliary-property join also requires the item's FAuxClassID, so the property name comes
        // only from the item's own class.
        var tableName = $@"SELECT
    t1.FInterID AS Fid,
    t1.FInterID,
    t1.FEntryID,
    t1.FItemID,
    t1.FMapNumber,
    t1.FMapName,
    t1.FAuxPropID,
    t1.FUnitID,
    t1.FAuxQty,
    t1.FQty,
    t1.FSecCoefficient,
    t1.FSecQty,
    t1.FAuxCommitQty,
    t1.FSecCommitQty,
    t1.FCommitQty,
    t1.FNote,
    t1.FSourceBillNo,
    t1.FSourceEntryID,
    t1.FSourceInterId,
    t1.FSourceTranType,
    t2.FTranType,
    t2.FBillNo,
    t2.FBillerID,
    t2.FCheckDate,
    t2.FStatus As FBillStatus,
    t2.FCheckerID,
    t2.FCancellation,
    t2.FDate,
    t2.FDeptID,
    t2.FEmpID,
    t2.FExplanation,
    t2.FMangerID,
    t2.FRelateBrID,
    t2.FSupplyID,
    t3.FNumber As FMangerNumber,
    t3.FName As FMangerName,
    t4.FName As FCheckerName,
    t5.FNumber As FSupplyNumber,
    t5.FName As FSupplyName,
    t6.FNumber As FEmpNumber,
    t6.FName As FEmpName,
    t7.FName As FBillerName,
    t8.FNumber As FRelateBrNumber,
    t8.FName As FRelateBrName,
    t9.FNumber As FDeptNumber,
    t9.FName As FDeptName,
    t10.FAlias As FItemAlias,
    t10.FNumber As FItemNumber,
    t10.FName As FItemName,
    t10.FShortNumber As FItemShortNumber,
    t10.FHelpCode As FItemHelpCode,
    t10.FModel As FItemModel,
    t10.FBatchManager,
    t10.FISKFPeriod AS FIsKfPeriod,
    t10.FKFPeriod As FItemKfPeriod,
    t10.FIsSnManage,
    t10.FAuxClassID As FItemAuxClassID,
    t10.FUnitGroupID As FItemUnitGroupID,
    t11.FNumber As FUnitNumber,
    t11.FName As FUnitName,
    t11.FCoefficient As FUnitCoefficient,
    t11.FUnitGroupID,
    t12.FNumber As FAuxPropNumber,
    t12.FName As FAuxPropName,
    t12.FItemClassID As FAuxPropClassID
FROM POOrderEntry t1
    LEFT JOIN POOrder t2 ON (t2.FInterID = t1.FInterID)
    LEFT JOIN t_Emp t3 ON (t3.FItemID = t2.FMangerID)
    LEFT JOIN t_User t4 ON (t4.FUserID = t2.FCheckerID)
    LEFT JOIN t_Supplier t5 ON (t5.FItemID = t2.FSupplyID)
    LEFT JOIN t_Emp t6 ON (t6.FItemID = t2.FEmpID)
    LEFT JOIN t_User t7 ON (t7.FUserID = t2.FBillerID)
    LEFT JOIN t_SonCompany t8 ON (t8.FItemID = t2.FRelateBrID)
    LEFT JOIN t_Department t9 ON (t9.FItemID = t2.FDeptID)
    LEFT JOIN t_ICItem t10 ON (t10.FItemID = t1.FItemID)
    LEFT JOIN t_MeasureUnit t11 ON (t11.FMeasureUnitID = t1.FUnitID)
    LEFT JOIN t_AuxItem t12 ON (t12.FItemID = t1.FAuxPropID AND t12.FItemClassID = t10.FAuxClassID)
WHERE
    (t2.FTranType = 71) AND (t2.FStatus <> 3)
    {whereSql}";
        # endregion 构建表SQL语句

        // The composed SELECT is the row source for paging. The made counts are filled into the
        // returned page's rows before it is given back.
        var pageList = PageQuery(tableName, orderByStr, input.PageSize, input.Page);
        await FillMadeCountAsync(pageList.Items, "71", u => u["FInterId"]?.ToString() ?? "", u => u["FEntryId"]?.ToString() ?? "");
        return pageList;
    }

    /// <inheritdoc />
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        // The base mapping runs first, so every value set below overrides whatever it assigned.
        base.NewBarcodeMapping(billRow, barcode);
        barcode.BarcodeType = Core.Enum.BarcodeType.单据号;
        barcode.SourceBillKey = billRow["FTranType"]?.ToString() ?? "";
        barcode.SourceBillId = billRow["FInterId"]?.ToString() ?? "";
        barcode.SourceBillEntryId = billRow["FEntryId"]?.ToString() ?? "";
        barcode.SourceBillNo = billRow["FBillNo"]?.ToString() ?? "";
        barcode.MaterialId = billRow["FItemId"]?.ToString() ?? "";
        barcode.MaterialNumber = billRow["FItemNumber"]?.ToString() ?? "";
        barcode.MaterialName = billRow["FItemName"]?.ToString() ?? "";
        barcode.MaterialShortNumber = billRow["FItemShortNumber"]?.ToString() ?? "";
        barcode.MaterialSpec = billRow["FItemModel"]?.ToString() ?? "";
        // A missing quantity key value of null falls back to 0. The aux quantity, not FQty,
        // becomes the barcode quantity.
        barcode.Qty = Convert.ToDecimal(billRow["FAuxQty"] ?? 0);
        barcode.UnitId = billRow["FUnitId"]?.ToString() ?? "";
        barcode.UnitNumber = billRow["FUnitNumber"]?.ToString() ?? "";
        barcode.UnitName = billRow["FUnitName"]?.ToString() ?? "";
        // 单据无批号
        barcode.BatchNo = "";
        // Convert.ToBoolean turns a null value into false.
        barcode.IsBatchManage = Convert.ToBoolean(billRow["FBatchManager"]);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FIsSnManage"]);
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FIsKfPeriod"]);
        // The shelf-life days come from the item master, because an order line carries no
        // shelf-life values of its own.
        barcode.ExpPeriod = Convert.ToInt32(billRow["FItemKfPeriod"] ?? 0);
        // An order has no production or expiry dates, so both stay empty, just as the batch number
        // does.
        barcode.ProduceDate = null;
        barcode.ExpiryDate = null;
        barcode.SupplierId = billRow["FSupplyId"]?.ToString() ?? "";
        barcode.SupplierNumber = billRow["FSupplyNumber"]?.ToString() ?? "";
        barcode.SupplierName = billRow["FSupplyName"]?.ToString() ?? "";
        // 单据无仓库
        barcode.AuxPropId = billRow["FAuxPropID"]?.ToString() ?? "";
        barcode.AuxPropNumber = billRow["FAuxPropNumber"]?.ToString() ?? "";
        barcode.AuxPropName = billRow["FAuxPropName"]?.ToString() ?? "";
        // The date is converted only when present; otherwise the barcode keeps no source date.
        barcode.SourceBillDate = billRow["FDate"] != null ? Convert.ToDateTime(billRow["FDate"]) : null;
    }
}
