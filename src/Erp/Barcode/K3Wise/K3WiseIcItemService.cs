/*
 * Lists items from t_ICItem whose FDeleted is 0, with their unit and default warehouse and place,
 * and maps a chosen item to a barcode. The query returns no quantity, batch or source bill
 * columns, so NewBarcodeMapping sets only item, unit, management flags, shelf life and location
 * fields. No made-count step runs for this list.
 */
namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// 物料-Erp服务：物料带单位与默认仓库、仓位；物料没有数量，条码数量为生成时给的总数量、每个条码数量
/// </summary>
[NonController]
[ApiDescriptionSettings("Erp K3 Wise", Name = "IcItem", Module = "erp/k3Wise", Order = 100)]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3WiseIcItemService : K3WiseBaseService<K3WiseIcItemInput>, ITransient
{
    public K3WiseIcItemService(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <inheritdoc />
    public override Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3WiseIcItemInput input)
    {
        var parameters = new List<SugarParameter>();
        // Items have no entry lines, so selected combos match on FItemID only.
        var whereSql = ComboIdsWhere(parameters, input.ComboIds, "t1.FItemID")
            + Like(parameters, "t1.FNumber", "ItemNumber", input.ItemNumber)
            + Like(parameters, "t1.FName", "ItemName", input.ItemName)
            + Like(parameters, "t1.FModel", "ItemModel", input.ItemModel);
        var orderByStr = GetOrderBy(input) ?? "FItemNumber ASC";

        // 客户物料编码、名称在单据分录上，物料没有，列为空
        var tableName = $@"SELECT
    t1.FItemID AS Fid,
    t1.FItemID,
    t1.FNumber As FItemNumber,
    t1.FName As FItemName,
    t1.FShortNumber As FItemShortNumber,
    t1.FModel As FItemModel,
    t1.FFullName As FItemFullName,
    t1.FHelpCode,
    t1.FBatchManager,
    t1.FISKFPeriod As FKfPeriod,
    t1.FKFPeriod As FExpPeriod,
    t1.FIsSnManage,
    t1.FUnitID,
    t1.FDefaultLoc As FStockID,
    t1.FSPID As FSpID,
    t2.FNumber As FUnitNumber,
    t2.FName As FUnitName,
    t3.FNumber As FStockNumber,
    t3.FName As FStockName,
    t4.FNumber As FSpNumber,
    t4.FName As FSpName,
    NULL AS FMapNumber,
    NULL AS FMapName
FROM t_ICItem t1
    LEFT JOIN t_MeasureUnit t2 ON (t2.FMeasureUnitID = t1.FUnitID)
    LEFT JOIN t_Stock t3 ON (t3.FItemID = t1.FDefaultLoc)
    LEFT JOIN t_StockPlace t4 ON (t4.FSPID = t1.FSPID)
WHERE
    (t1.FDeleted = 0)
    {whereSql}";

        // Nothing here is awaited, so the page is returned as a completed task.
        return Task.FromResult(PageQuery(tableName, orderByStr, input.PageSize, input.Page, [.. parameters]));
    }

    /// <inheritdoc />
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        base.NewBarcodeMapping(billRow, barcode);
        barcode.MaterialId = billRow["FItemId"]?.ToString() ?? "";
        barcode.MaterialNumber = billRow["FItemNumber"]?.ToString() ?? "";
        barcode.MaterialName = billRow["FItemName"]?.ToString() ?? "";
        barcode.MaterialShortNumber = billRow["FItemShortNumber"]?.ToString() ?? "";
        barcode.MaterialSpec = billRow["FItemModel"]?.ToString() ?? "";
        barcode.UnitId = billRow["FUnitId"]?.ToString() ?? "";
        barcode.UnitNumber = billRow["FUnitNumber"]?.ToString() ?? "";
        barcode.UnitName = billRow["FUnitName"]?.ToString() ?? "";
        barcode.IsBatchManage = Convert.ToBoolean(billRow["FBatchManager"]);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FIsSnManage"]);
        // In this query FKfPeriod holds the shelf-life flag (FISKFPeriod) and FExpPeriod holds the
        // period length. These aliases differ from the other services and are read accordingly
        // here.
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FKfPeriod"]);
        barcode.ExpPeriod = Convert.ToInt32(billRow["FExpPeriod"] ?? 0);
        // The warehouse and place come from the item's FDefaultLoc and FSPID.
        barcode.StockId = billRow["FStockId"]?.ToString() ?? "";
        barcode.StockNumber = billRow["FStockNumber"]?.ToString() ?? "";
        barcode.StockName = billRow["FStockName"]?.ToString() ?? "";
        barcode.StockLocId = billRow["FSpId"]?.ToString() ?? "";
        barcode.StockLocNumber = billRow["FSpNumber"]?.ToString() ?? "";
        barcode.StockLocName = billRow["FSpName"]?.ToString() ?? "";
    }
}
