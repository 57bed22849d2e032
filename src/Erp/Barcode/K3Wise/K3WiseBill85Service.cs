/*
 * Lists production tasks from ICMO (type 85, FStatus 1 or 2), one row per task, and maps a chosen
 * row to a business-order barcode. A task has no entry lines, so the query returns FEntryID as a
 * constant 0. As a result, ComboIds match on the task id alone, and the made-count lookup gets
 * entry 0 for every row. The quantity column holds the remaining amount, while the planned
 * quantity is carried alongside as SourceQty into the barcode.
 */
namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// 生产任务单-Erp服务：每张任务单一行(分录内码为 0)，数量为未完工数量
/// </summary>
[NonController]
[ApiDescriptionSettings("Erp K3 Wise", Name = "Bill85", Module = "erp/k3Wise", Order = 100)]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3WiseBill85Service : K3WiseBaseService<K3WiseBill85Input>, ITransient
{
    public K3WiseBill85Service(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <inheritdoc />
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3WiseBill85Input input)
    {
        #region 构建WhereSql
        var parameters = new List<SugarParameter>();
        // Only the task id column is passed because every row's entry id is 0. The date filters
        // use the check date, as there is no bill date here.
        var whereSql = ComboIdsWhere(parameters, input.ComboIds, "t1.FInterID")
            + Like(parameters, "t1.FBillNo", "BillNo", input.BillNo)
            + Like(parameters, "t2.FNumber", "ItemNumber", input.ItemNumber)
            + Like(parameters, "t2.FName", "ItemName", input.ItemName)
            + Where(parameters, "t1.FCheckDate >=", "CheckDateBegin", input.CheckDateBegin?.ToString("yyyy-MM-dd"))
            + Where(parameters, "t1.FCheckDate <=", "CheckDateEnd", input.CheckDateEnd?.ToString("yyyy-MM-dd"))
            + Like(parameters, "t4.FNumber", "WorkShopNumber", input.WorkShopNumber)
            + Like(parameters, "t4.FName", "WorkShopName", input.WorkShopName);
        // LimitQty 1 keeps tasks with nothing left (100 planned and 100 finished gives 0).
        // LimitQty 2 keeps open tasks (100 planned and 40 finished leaves 60). Null, 0 or any
        // other value adds no condition. The expression matches the one used for the FAuxQty
        // output column.
        whereSql += input.LimitQty switch
        {
            1 => "AND t1.FAuxQty - t1.FAuxQtyFinish = 0 ",
            2 => "AND t1.FAuxQty - t1.FAuxQtyFinish <> 0 ",
            _ => "",
        };
        var orderByStr = GetOrderBy(input) ?? "FInterID DESC";
        #endregion 构建WhereSql

        #region 构建表SQL语句
        // 班组、模号、机台线别为客户自定义字段，K3 WISE 的标准表中没有，列为空
        var tableName = $@"SELECT
    t1.FInterID AS Fid,
    t1.FInterID,
    0 AS FEntryID,
    t1.FTranType,
    t1.FBillNo,
    t1.FCheckDate,
    t1.FItemID,
    t1.FUnitID,
    t1.FGMPBatchNo AS FBatchNo,
    t1.FAuxQty - t1.FAuxQtyFinish AS FAuxQty,
    t1.FAuxQty AS SourceQty,
    t1.FWorkShop,
    t2.FNumber As FItemNumber,
    t2.FName As FItemName,
    t2.FShortNumber As FItemShortNumber,
    t2.FModel As FItemModel,
    t2.FHelpCode,
    t2.FBatchManager,
    t2.FISKFPeriod As FIsKfPeriod,
    t2.FKFPeriod As FKfPeriod,
    t2.FIsSnManage,
    t2.FNetWeight,
    t2.FGrossWeight,
    t3.FNumber As FUnitNumber,
    t3.FName As FUnitName,
    t4.FNumber As FWorkshopNumber,
    t4.FName As FWorkshopName,
    NULL AS FMapNumber,
    NULL AS FMapName,
    NULL AS FWorkGroupNumber,
    NULL AS FWorkGroupName,
    NULL AS FHeadSelfJ0197Number,
    NULL AS FHeadSelfJ0197Name,
    NULL AS FHeadSelfJ0198Number,
    NULL AS FHeadSelfJ0198Name,
    NULL AS FHeadSelfJ0198BatchNo
FROM ICMO t1
    LEFT JOIN t_ICItem t2 ON (t2.FItemID = t1.FItemID)
    LEFT JOIN t_MeasureUnit t3 ON (t3.FMeasureUnitID = t1.FUnitID)
    LEFT JOIN t_Department t4 ON (t4.FItemID = t1.FWorkShop)
WHERE
    (t1.FTranType = 85) AND (t1.FStatus IN (1, 2))
    {whereSql}";
        #endregion 构建表SQL语句

        var pageList = PageQuery(tableName, orderByStr, input.PageSize, input.Page, [.. parameters]);
        // The entry selector reads the constant 0 from the query, so each count key is "85", the
        // task id and 0.
        await FillMadeCountAsync(pageList.Items, "85", u => u["FInterId"]?.ToString() ?? "", u => u["FEntryId"]?.ToString() ?? "");
        return pageList;
    }

    /// <inheritdoc />
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        base.NewBarcodeMapping(billRow, barcode);
        // Every source field below is set after the base mapping, so these values take precedence.
        barcode.BarcodeType = Core.Enum.BarcodeType.BusinessOrder;
        barcode.SourceBillKey = billRow["FTranType"]?.ToString() ?? "";
        barcode.SourceBillId = billRow["FInterId"]?.ToString() ?? "";
        barcode.SourceBillEntryId = billRow["FEntryId"]?.ToString() ?? "";
        barcode.SourceBillNo = billRow["FBillNo"]?.ToString() ?? "";
        barcode.MaterialId = billRow["FItemId"]?.ToString() ?? "";
        barcode.MaterialNumber = billRow["FItemNumber"]?.ToString() ?? "";
        barcode.MaterialName = billRow["FItemName"]?.ToString() ?? "";
        barcode.MaterialShortNumber = billRow["FItemShortNumber"]?.ToString() ?? "";
        barcode.MaterialSpec = billRow["FItemModel"]?.ToString() ?? "";
        // Qty is the remaining quantity and SourceQty the planned one: with 100 planned and 40
        // finished, they are 60 and 100.
        barcode.Qty = Convert.ToDecimal(billRow["FAuxQty"] ?? 0);
        barcode.SourceQty = Convert.ToDecimal(billRow["SourceQty"] ?? 0);
        barcode.UnitId = billRow["FUnitId"]?.ToString() ?? "";
        barcode.UnitNumber = billRow["FUnitNumber"]?.ToString() ?? "";
        barcode.UnitName = billRow["FUnitName"]?.ToString() ?? "";
        barcode.BatchNo = billRow["FBatchNo"]?.ToString() ?? "";
        barcode.IsBatchManage = Convert.ToBoolean(billRow["FBatchManager"]);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FIsSnManage"]);
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FIsKfPeriod"]);
        barcode.ExpPeriod = Convert.ToInt32(billRow["FKfPeriod"] ?? 0);
        // The weights stay null when the item has none, whereas the quantities fall back to 0.
        barcode.NetWeight = billRow["FNetWeight"] != null ? Convert.ToDecimal(billRow["FNetWeight"]) : null;
        barcode.GrossWeight = billRow["FGrossWeight"] != null ? Convert.ToDecimal(billRow["FGrossWeight"]) : null;
        barcode.WorkShopId = billRow["FWorkShop"]?.ToString() ?? "";
        // The query aliases these columns as FWorkshopNumber and FWorkshopName, and they are read
        // here with that same spelling.
        barcode.WorkShopNumber = billRow["FWorkshopNumber"]?.ToString() ?? "";
        barcode.WorkShopName = billRow["FWorkshopName"]?.ToString() ?? "";
        // The task's check date is used as the source bill date.
        barcode.SourceBillDate = billRow["FCheckDate"] != null ? Convert.ToDateTime(billRow["FCheckDate"]) : null;
    }
}
