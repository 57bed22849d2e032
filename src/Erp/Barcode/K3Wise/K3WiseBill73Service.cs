/*
 * Lists return-notice lines for barcode generation by reading the purchase receipt entry and
 * header tables, restricted to transaction type 73. Only the paging query is replaced; the input
 * type, filter helpers and barcode mapping are all inherited unchanged from K3WiseBill72Service.
 */
namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// 退料通知单-Erp服务：与采购入库单同表(POInStock)，单据类型 73，条码取值同采购入库单
/// </summary>
[NonController]
[ApiDescriptionSettings("Erp K3 Wise", Name = "Bill73", Module = "erp/k3Wise", Order = 100)]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3WiseBill73Service : K3WiseBill72Service
{
    public K3WiseBill73Service(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <inheritdoc />
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3WiseBill72Input input)
    {
        #region 构建WhereSql
        var parameters = new List<SugarParameter>();
        // Every filter helper gets the same parameter list, so the fragments it returns refer to
        // parameters added there. The fragments are joined in order and placed after the fixed
        // type condition. Dates are formatted as yyyy-MM-dd, so any time part of DateBegin or
        // DateEnd is dropped before comparing with FDate.
        var whereSql = ComboIdsWhere(parameters, input.ComboIds, "t1.FInterID", "t1.FEntryID")
            + Like(parameters, "t2.FBillNo", "BillNo", input.BillNo)
            + Like(parameters, "t3.FNumber", "ItemNumber", input.ItemNumber)
            + Like(parameters, "t3.FName", "ItemName", input.ItemName)
            + Where(parameters, "t2.FDate >=", "DateBegin", input.DateBegin?.ToString("yyyy-MM-dd"))
            + Where(parameters, "t2.FDate <=", "DateEnd", input.DateEnd?.ToString("yyyy-MM-dd"))
            + Like(parameters, "t1.FSourceBillNo", "SourceBillNo", input.SourceBillNo)
            + Like(parameters, "t7.FNumber", "SupplyNumber", input.SupplyNumber)
            + Like(parameters, "t7.FName", "SupplyName", input.SupplyName);
        // When GetOrderBy returns null, the newest header id comes first; the names refer to the
        // output columns of the SELECT below.
        var orderByStr = GetOrderBy(input) ?? "FInterID DESC";
        #endregion 构建WhereSql

        #region 构建表SQL语句
        // Each row is an entry line: Fid and FInterID hold the header id and FEntryID the line.
        // Left joins keep a line even when its item, unit, warehouse, place, supplier or auxiliary
        // property is missing, and leave those columns null. The auxiliary property is looked up
        // within the item's auxiliary class.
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
    t1.FAuxQty,
    t1.FSourceBillNo,
    t1.FMapNumber,
    t1.FMapName,
    t2.FTranType,
    t2.FBillNo,
    t2.FDate,
    t2.FSupplyID,
    t3.FNumber As FItemNumber,
    t3.FName As FItemName,
    t3.FShortNumber As FItemShortNumber,
    t3.FModel As FItemModel,
    t3.FHelpCode,
    t3.FBatchManager,
    t3.FISKFPeriod As FIsKfPeriod,
    t3.FIsSnManage,
    t4.FNumber As FUnitNumber,
    t4.FName As FUnitName,
    t5.FNumber As FStockNumber,
    t5.FName As FStockName,
    t6.FNumber As FSpNumber,
    t6.FName As FSpName,
    t7.FNumber As FSupplyNumber,
    t7.FName As FSupplyName,
    t8.FNumber As FAuxPropNumber,
    t8.FName As FAuxPropName
FROM POInStockEntry t1
    LEFT JOIN POInStock t2 ON (t2.FInterID = t1.FInterID)
    LEFT JOIN t_ICItem t3 ON (t3.FItemID = t1.FItemID)
    LEFT JOIN t_MeasureUnit t4 ON (t4.FMeasureUnitID = t1.FUnitID)
    LEFT JOIN t_Stock t5 ON (t5.FItemID = t1.FStockID)
    LEFT JOIN t_StockPlace t6 ON (t6.FSPID = t1.FDCSPID)
    LEFT JOIN t_Supplier t7 ON (t7.FItemID = t2.FSupplyID)
    LEFT JOIN t_AuxItem t8 ON (t8.FItemID = t1.FAuxPropID AND t8.FItemClassID = t3.FAuxClassID)
WHERE
    (t2.FTranType = 73)
    {whereSql}";
        #endregion 构建表SQL语句

        var pageList = PageQuery(tableName, orderByStr, input.PageSize, input.Page, [.. parameters]);
        // Passes only the rows of the current page to FillMadeCountAsync, with the type key "73"
        // and selectors for each row's header and entry ids.
        await FillMadeCountAsync(pageList.Items, "73", u => u["FInterId"]?.ToString() ?? "", u => u["FEntryId"]?.ToString() ?? "");
        return pageList;
    }
}
