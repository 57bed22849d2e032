/*
 * Lists purchase receipt entries (bill type 72) from the K3 Wise tables and turns a chosen entry
 * row into a barcode record. PageAsync joins each POInStockEntry row to its POInStock header,
 * item, unit, stock, stock place and people lookups, then filters by the optional input fields. It
 * pages with PageQuery and passes the rows to FillMadeCountAsync under the key "72".
 * NewBarcodeMapping then copies a row into a BarBarcode. Unlike the order version, it also copies
 * the batch, production and expiry dates, stock and stock place taken from the receipt line.
 */
namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// 采购入库单-Erp服务
/// </summary>
[NonController]
[ApiDescriptionSettings("Erp K3 Wise", Name = "Bill72", Module = "erp/k3Wise", Order = 100)]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3WiseBill72Service : K3WiseBaseService<K3WiseBill72Input>, ITransient
{
    public K3WiseBill72Service(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <inheritdoc />
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3WiseBill72Input input)
    {
        #region 构建WhereSql
        string whereSql = "";
        // Pairs of header id and entry id are ORed together. For example, {(2001,3)} gives "AND
        // ((t1.FInterID=2001 AND t1.FEntryID=3)) ". An empty list adds nothing.
        whereSql += input.ComboIds.Count == 0 ? "" : "AND (" + string.Join(" OR ", input.ComboIds.Select(o => $"(t1.FInterID={o.Id} AND t1.FEntryID={o.EntryId})")) + ") ";
        // Bill number and date filters target the header alias t6 here, and item filters target
        // t2. The aliases differ from the order query, so a copied filter line must have its alias
        // changed.
        whereSql += string.IsNullOrWhiteSpace(input.BillNo) ? "" : "AND t6.FBillNo LIKE '%" + input.BillNo.Replace("'", "''") + "%' ";
        whereSql += string.IsNullOrWhiteSpace(input.ItemNumber) ? "" : "AND t2.FNumber LIKE '%" + input.ItemNumber.Replace("'", "''") + "%' ";
        whereSql += string.IsNullOrWhiteSpace(input.ItemName) ? "" : "AND t2.FName LIKE '%" + input.ItemName.Replace("'", "''") + "%' ";
        // Dates are formatted as yyyy-MM-dd, so the end bound is the start of that day.
        whereSql += input.DateBegin == null ? "" : $"AND t6.FDate >= '{input.DateBegin:yyyy-MM-dd}' ";
        whereSql += input.DateEnd == null ? "" : $"AND t6.FDate <= '{input.DateEnd:yyyy-MM-dd}' ";
        whereSql += string.IsNullOrWhiteSpace(input.SourceBillNo) ? "" : "AND t1.FSourceBillNo LIKE '%" + input.SourceBillNo.Replace("'", "''") + "%' ";
        // Supplier filters use t12, the supplier joined through the header's FSupplyID. Quotes are
        // doubled as in the other text filters.
        whereSql += string.IsNullOrWhiteSpace(input.SupplyNumber) ? "" : "AND t12.FNumber LIKE '%" + input.SupplyNumber.Replace("'", "''") + "%' ";
        whereSql += string.IsNullOrWhiteSpace(input.SupplyName) ? "" : "AND t12.FName LIKE '%" + input.SupplyName.Replace("'", "''") + "%' ";
        // Without an explicit sort, rows come back by header id, newest first.
        var orderByStr = GetOrderBy(input);
        if (string.IsNullOrWhiteSpace(orderByStr))
        {
            orderByStr = "FInterID DESC";
        }
        #endregion 构建WhereSql

        #region 构建表SQL语句
        // The query starts from the receipt line table, so each row is one received line. The
        // stock place is joined on FDCSPID and exposed as FSpID, the name that NewBarcodeMapping
        // reads. The header join is a LEFT JOIN, but the t6.FTranType = 72 test drops lines with
        // no header. No status filter applies here, unlike the order query. The auxiliary property
        // must also match the item's FAuxClassID.
        var tableName = $@"SELECT
    t1.FInterID AS Fid,
    t1.FInterID,
    t1.FEntryID,
    t1.FItemID,
    t1.FAuxPropID,
    t1.FBatchNo,
    t1.FUnitID,
    t1.FStockID,
    t1.FDCSPID As FSpID,
    t1.FKFDate As FKfDate,
    t1.FKFPeriod As FKfPeriod,
    t1.FPeriodDate,
    t1.FQty,
    t1.FAuxQty,
    t1.FNote,
    t1.FSourceBillNo,
    t2.FNumber As FItemNumber,
    t2.FName As FItemName,
    t2.FShortNumber As FItemShortNumber,
    t2.FModel As FItemModel,
    t2.FBatchManager,
    t2.FISKFPeriod As FIsKfPeriod,
    t2.FKFPeriod As FItemKfPeriod,
    t2.FIsSnManage,
    t2.FAuxClassID As FItemAuxClassID,
    t2.FUnitGroupID As FItemUnitGroupID,
    t3.FNumber As FUnitNumber,
    t3.FName As FUnitName,
    t3.FCoefficient As FUnitCoefficient,
    t3.FUnitGroupID,
    t4.FNumber As FSpNumber,
    t4.FName As FSpName,
    t5.FNumber As FAuxPropNumber,
    t5.FName As FAuxPropName,
    t5.FItemClassID As FAuxPropClassID,
    t6.FTranType,
    t6.FBillNo,
    t6.FExplanation,
    t6.FDeptID,
    t6.FEmpID,
    t6.FFManagerID,
    t6.FRelateBrID,
    t6.FSupplyID,
    t6.FBillerID,
    t6.FDate,
    t6.FCheckerID,
    t6.FCheckDate,
    t6.FStatus As FBillStatus,
    t6.FCancellation,
    t7.FName As FBillerName,
    t8.FNumber As FRelateBrNumber,
    t8.FName As FRelateBrName,
    t9.FName As FCheckerName,
    t10.FNumber As FFManagerNumber,
    t10.FName As FFManagerName,
    t11.FNumber As FDeptNumber,
    t11.FName As FDeptName,
    t12.FNumber As FSupplyNumber,
    t12.FName As FSupplyName,
    t13.FNumber As FEmpNumber,
    t13.FName As FEmpName,
    t14.FNumber As FStockNumber,
    t14.FName As FStockName
FROM POInStockEntry t1
    LEFT JOIN t_ICItem t2 ON (t2.FItemID = t1.FItemID)
    LEFT JOIN t_MeasureUnit t3 ON (t3.FMeasureUnitID = t1.FUnitID)
    LEFT JOIN t_StockPlace t4 ON (t4.FSPID = t1.FDCSPID)
    LEFT JOIN t_AuxItem t5 ON (t5.FItemID = t1.FAuxPropID AND t5.FItemClassID = t2.FAuxClassID)
    LEFT JOIN POInStock t6 ON (t6.FInterID = t1.FInterID)
    LEFT JOIN t_User t7 ON (t7.FUserID = t6.FBillerID)
    LEFT JOIN t_SonCompany t8 ON (t8.FItemID = t6.FRelateBrID)
    LEFT JOIN t_User t9 ON (t9.FUserID = t6.FCheckerID)
    LEFT JOIN t_Emp t10 ON (t10.FItemID = t6.FFManagerID)
    LEFT JOIN t_Department t11 ON (t11.FItemID = t6.FDeptID)
    LEFT JOIN t_Supplier t12 ON (t12.FItemID = t6.FSupplyID)
    LEFT JOIN t_Emp t13 ON (t13.FItemID = t6.FEmpID)
    LEFT JOIN t_Stock t14 ON (t14.FItemID = t1.FStockID)
WHERE
    (t6.FTranType = 72)
    {whereSql}";
        #endregion 构建表SQL语句

        // The composed SELECT feeds the pager, and the rows on the page are passed on with their
        // header and entry ids.
        var pageList = PageQuery(tableName, orderByStr, input.PageSize, input.Page);
        await FillMadeCountAsync(pageList.Items, "72", u => u["FInterId"]?.ToString() ?? "", u => u["FEntryId"]?.ToString() ?? "");
        return pageList;
    }

    /// <inheritdoc />
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        // The base mapping runs first; each assignment below replaces its value.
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
        barcode.Qty = Convert.ToDecimal(billRow["FAuxQty"] ?? 0);
        barcode.UnitId = billRow["FUnitId"]?.ToString() ?? "";
        barcode.UnitNumber = billRow["FUnitNumber"]?.ToString() ?? "";
        barcode.UnitName = billRow["FUnitName"]?.ToString() ?? "";
        // A receipt line carries its own batch number, so the batch is taken from the row instead
        // of being left empty.
        barcode.BatchNo = billRow["FBatchNo"]?.ToString() ?? "";  // 批号
        barcode.IsBatchManage = Convert.ToBoolean(billRow["FBatchManager"]);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FIsSnManage"]);
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FIsKfPeriod"]);
        // The shelf-life days come from the receipt line's FKfPeriod and not the item's
        // FItemKfPeriod; a null value becomes 0.
        barcode.ExpPeriod = Convert.ToInt32(billRow["FKfPeriod"] ?? 0); // 效期天数          
        // Both dates are converted only when present, so a line without them gives null dates
        // instead of an exception.
        barcode.ProduceDate = billRow["FKfDate"] != null ? Convert.ToDateTime(billRow["FKfDate"]) : null;  // 生产日期
        barcode.ExpiryDate = billRow["FPeriodDate"] != null ? Convert.ToDateTime(billRow["FPeriodDate"]) : null;  // 有效期至
        barcode.SupplierId = billRow["FSupplyId"]?.ToString() ?? "";
        barcode.SupplierNumber = billRow["FSupplyNumber"]?.ToString() ?? "";
        barcode.SupplierName = billRow["FSupplyName"]?.ToString() ?? "";
        // The stock and stock place ids, numbers and names come from the line's own stock and
        // FDCSPID columns through the t14 and t4 joins.
        barcode.StockId = billRow["FStockId"]?.ToString() ?? "";
        barcode.StockNumber = billRow["FStockNumber"]?.ToString() ?? "";
        barcode.StockName = billRow["FStockName"]?.ToString() ?? "";
        barcode.StockLocId = billRow["FSpId"]?.ToString() ?? "";
        barcode.StockLocNumber = billRow["FSpNumber"]?.ToString() ?? "";
        barcode.StockLocName = billRow["FSpName"]?.ToString() ?? "";
        barcode.AuxPropId = billRow["FAuxPropID"]?.ToString() ?? "";
        barcode.AuxPropNumber = billRow["FAuxPropNumber"]?.ToString() ?? "";
        barcode.AuxPropName = billRow["FAuxPropName"]?.ToString() ?? "";
        // The header date becomes the source bill date, or null when it is missing.
        barcode.SourceBillDate = billRow["FDate"] != null ? Convert.ToDateTime(billRow["FDate"]) : null;
    }
}
