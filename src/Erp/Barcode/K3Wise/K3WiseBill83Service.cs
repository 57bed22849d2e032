/*
 * Lists delivery notice lines from SEOutStockEntry joined to their SEOutStock header, filtered by
 * the virtual TranType so that K3WiseBill82Service can reuse the query for type 82. Filtering,
 * paging and the made-count call follow the sales order service this class derives from. The
 * barcode mapping reuses that service's mapping and adds the line's warehouse.
 */
namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// 发货通知-Erp服务；退货通知(K3WiseBill82Service)为同一张表的另一单据类型；条码取值同销售订单，另带仓库
/// </summary>
[NonController]
[ApiDescriptionSettings("Erp K3 Wise", Name = "Bill83", Module = "erp/k3Wise", Order = 100)]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3WiseBill83Service : K3WiseBill81Service
{
    public K3WiseBill83Service(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// 单据类型(SEOutStock.FTranType)
    /// </summary>
    protected virtual int TranType => 83;

    /// <inheritdoc />
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3WiseBill81Input input)
    {
        #region 构建WhereSql
        var parameters = new List<SugarParameter>();
        // The customer filters target t6 here because t5 is the warehouse join in this query.
        var whereSql = ComboIdsWhere(parameters, input.ComboIds, "t1.FInterID", "t1.FEntryID")
            + Like(parameters, "t2.FBillNo", "BillNo", input.BillNo)
            + Like(parameters, "t3.FNumber", "ItemNumber", input.ItemNumber)
            + Like(parameters, "t3.FName", "ItemName", input.ItemName)
            + Where(parameters, "t2.FDate >=", "DateBegin", input.DateBegin?.ToString("yyyy-MM-dd"))
            + Where(parameters, "t2.FDate <=", "DateEnd", input.DateEnd?.ToString("yyyy-MM-dd"))
            + Like(parameters, "t1.FSourceBillNo", "SourceBillNo", input.SourceBillNo)
            + Like(parameters, "t6.FNumber", "CustNumber", input.CustNumber)
            + Like(parameters, "t6.FName", "CustName", input.CustName);
        var orderByStr = GetOrderBy(input) ?? "FInterID DESC";
        #endregion 构建WhereSql

        #region 构建表SQL语句
        // Unlike the sales order query, there is no FStatus condition, and the line's FStockID is
        // joined to t_Stock for the warehouse number and name.
        var tableName = $@"SELECT
    t1.FInterID AS Fid,
    t1.FInterID,
    t1.FEntryID,
    t1.FItemID,
    t1.FAuxPropID,
    t1.FBatchNo,
    t1.FUnitID,
    t1.FStockID,
    t1.FAuxQty,
    t1.FSourceBillNo,
    t1.FMapNumber,
    t1.FMapName,
    t2.FTranType,
    t2.FBillNo,
    t2.FDate,
    t2.FCustID,
    t3.FNumber As FItemNumber,
    t3.FName As FItemName,
    t3.FShortNumber As FItemShortNumber,
    t3.FModel As FItemModel,
    t3.FHelpCode,
    t3.FBatchManager,
    t3.FISKFPeriod As FIsKfPeriod,
    t3.FKFPeriod As FKfPeriod,
    t3.FIsSnManage,
    t4.FNumber As FUnitNumber,
    t4.FName As FUnitName,
    t5.FNumber As FStockNumber,
    t5.FName As FStockName,
    t6.FNumber As FCustNumber,
    t6.FName As FCustName,
    t7.FNumber As FAuxPropNumber,
    t7.FName As FAuxPropName
FROM SEOutStockEntry t1
    LEFT JOIN SEOutStock t2 ON (t2.FInterID = t1.FInterID)
    LEFT JOIN t_ICItem t3 ON (t3.FItemID = t1.FItemID)
    LEFT JOIN t_MeasureUnit t4 ON (t4.FMeasureUnitID = t1.FUnitID)
    LEFT JOIN t_Stock t5 ON (t5.FItemID = t1.FStockID)
    LEFT JOIN t_Organization t6 ON (t6.FItemID = t2.FCustID)
    LEFT JOIN t_AuxItem t7 ON (t7.FItemID = t1.FAuxPropID AND t7.FItemClassID = t3.FAuxClassID)
WHERE
    (t2.FTranType = {TranType})
    {whereSql}";
        #endregion 构建表SQL语句

        var pageList = PageQuery(tableName, orderByStr, input.PageSize, input.Page, [.. parameters]);
        // The key follows TranType, so type 82 and type 83 lines are counted under different keys.
        await FillMadeCountAsync(pageList.Items, TranType.ToString(), u => u["FInterId"]?.ToString() ?? "", u => u["FEntryId"]?.ToString() ?? "");
        return pageList;
    }

    /// <inheritdoc />
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        // The sales order mapping sets every shared field first, including SourceBillKey from the
        // row's FTranType; only the warehouse fields are added here.
        base.NewBarcodeMapping(billRow, barcode);
        barcode.StockId = billRow["FStockId"]?.ToString() ?? "";
        barcode.StockNumber = billRow["FStockNumber"]?.ToString() ?? "";
        barcode.StockName = billRow["FStockName"]?.ToString() ?? "";
    }
}
