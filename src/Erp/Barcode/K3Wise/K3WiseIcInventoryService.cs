/*
 * Lists on-hand inventory rows with a quantity above zero from ICInventory, with item, unit,
 * warehouse, place and auxiliary property names, and maps a chosen row to an inventory barcode.
 * Inventory rows have no entry id, so PageAsync both reads and writes a composite key. It splits
 * each selected EntryId into warehouse, place and batch for filtering, and after paging writes the
 * same composite into FEntryID of each returned row. No made-count step runs for this list.
 */
namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// 即时库存-Erp服务：数量大于 0 的库存行；一行以物料内码(Fid)与 "仓库内码_仓位内码_批号"(FEntryID)选中
/// </summary>
[NonController]
[ApiDescriptionSettings("Erp K3 Wise", Name = "IcInventory", Module = "erp/k3Wise", Order = 100)]
[Obsolete("请使用 BarModelService 服务和 BarModel 代替")]
public class K3WiseIcInventoryService : K3WiseBaseService<K3WiseIcInventoryInput>, ITransient
{
    public K3WiseIcInventoryService(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <inheritdoc />
    public override Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3WiseIcInventoryInput input)
    {
        var parameters = new List<SugarParameter>();
        // Collects one parenthesized condition per selected combo; they are joined with OR below.
        var combos = new List<string>();
        for (var i = 0; i < input.ComboIds.Count; i++)
        {
            // The split stops at three parts, so a batch number containing underscores stays
            // whole: "12_3_B_01" gives warehouse 12, place 3 and batch "B_01". A missing place
            // becomes null, and a missing batch becomes an empty string.
            var entry = (input.ComboIds[i].EntryId ?? "").Split('_', 3);
            // Parameter names carry the index i, so several combos never share a parameter name.
            parameters.AddRange([new($"@Id{i}", IdValue(input.ComboIds[i].Id)), new($"@StockId{i}", IdValue(entry[0])), new($"@SpId{i}", IdValue(entry.ElementAtOrDefault(1))), new($"@BatchNo{i}", entry.ElementAtOrDefault(2) ?? "")]);
            combos.Add($"(t1.FItemID = @Id{i} AND t1.FStockID = @StockId{i} AND t1.FStockPlaceID = @SpId{i} AND t1.FBatchNo = @BatchNo{i})");
        }
        // With no combos selected, no key condition is added. The other filters are appended the
        // same way as in the bill services.
        var whereSql = (combos.Count == 0 ? "" : $"AND ({string.Join(" OR ", combos)}) ")
            + Like(parameters, "t2.FNumber", "ItemNumber", input.ItemNumber)
            + Like(parameters, "t2.FName", "ItemName", input.ItemName)
            + Like(parameters, "t2.FModel", "ItemModel", input.ItemModel)
            + Like(parameters, "t1.FBatchNo", "BatchNo", input.BatchNo)
            + Like(parameters, "t4.FNumber", "StockNumber", input.StockNumber)
            + Like(parameters, "t4.FName", "StockName", input.StockName);
        // The default order uses output aliases: item number, then warehouse number, then batch.
        var orderByStr = GetOrderBy(input) ?? "FItemNumber ASC, FStockNumber ASC, FBatchNo ASC";

        // 客户物料编码、名称在单据分录上，制造商(F121)为客户自定义字段，库存行没有，列为空
        var tableName = $@"SELECT
    t1.FItemID AS Fid,
    t1.FItemID,
    t1.FStockID,
    t1.FStockPlaceID As FSpID,
    t1.FBatchNo,
    t1.FKFDate As FKfDate,
    t1.FKFPeriod As FKfPeriod,
    t1.FQty,
    t1.FAuxPropID,
    t2.FNumber As FItemNumber,
    t2.FName As FItemName,
    t2.FShortNumber As FItemShortNumber,
    t2.FModel As FItemModel,
    t2.FHelpCode,
    t2.FBatchManager,
    t2.FISKFPeriod As FIsKfPeriod,
    t2.FIsSnManage,
    t2.FUnitID,
    t3.FNumber As FUnitNumber,
    t3.FName As FUnitName,
    t4.FNumber As FStockNumber,
    t4.FName As FStockName,
    t5.FNumber As FSpNumber,
    t5.FName As FSpName,
    t6.FNumber As FAuxPropNumber,
    t6.FName As FAuxPropName,
    NULL AS FMapNumber,
    NULL AS FMapName,
    NULL AS F121
FROM ICInventory t1
    LEFT JOIN t_ICItem t2 ON (t2.FItemID = t1.FItemID)
    LEFT JOIN t_MeasureUnit t3 ON (t3.FMeasureUnitID = t2.FUnitID)
    LEFT JOIN t_Stock t4 ON (t4.FItemID = t1.FStockID)
    LEFT JOIN t_StockPlace t5 ON (t5.FSPID = t1.FStockPlaceID)
    LEFT JOIN t_AuxItem t6 ON (t6.FItemID = t1.FAuxPropID AND t6.FItemClassID = t2.FAuxClassID)
WHERE
    (t1.FQty > 0)
    {whereSql}";

        var pageList = PageQuery(tableName, orderByStr, input.PageSize, input.Page, [.. parameters]);
        foreach (var row in pageList.Items)
        {
            // Builds the composite key that the loop above reads back, so the order and separator
            // must match the split: warehouse 12, place 3 and batch "B_01" give "12_3_B_01". It is
            // set after paging, so it exists only on the returned rows.
            row["FEntryID"] = $"{row["FStockID"]}_{row["FSpID"]}_{row["FBatchNo"]}";
        }
        // Nothing here is awaited, so the finished page is wrapped in a completed task.
        return Task.FromResult(pageList);
    }

    /// <inheritdoc />
    protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
    {
        base.NewBarcodeMapping(billRow, barcode);
        barcode.BarcodeType = Core.Enum.BarcodeType.Inventory;
        barcode.MaterialId = billRow["FItemId"]?.ToString() ?? "";
        barcode.MaterialNumber = billRow["FItemNumber"]?.ToString() ?? "";
        barcode.MaterialName = billRow["FItemName"]?.ToString() ?? "";
        barcode.MaterialShortNumber = billRow["FItemShortNumber"]?.ToString() ?? "";
        barcode.MaterialSpec = billRow["FItemModel"]?.ToString() ?? "";
        // Qty is the row's full on-hand quantity.
        barcode.Qty = Convert.ToDecimal(billRow["FQty"] ?? 0);
        // The unit is the one joined through the item master's FUnitID (t2.FUnitID) in the query.
        barcode.UnitId = billRow["FUnitId"]?.ToString() ?? "";
        barcode.UnitNumber = billRow["FUnitNumber"]?.ToString() ?? "";
        barcode.UnitName = billRow["FUnitName"]?.ToString() ?? "";
        barcode.BatchNo = billRow["FBatchNo"]?.ToString() ?? "";
        barcode.IsBatchManage = Convert.ToBoolean(billRow["FBatchManager"]);
        barcode.IsSnManage = Convert.ToBoolean(billRow["FIsSnManage"]);
        barcode.IsKfPeriod = Convert.ToBoolean(billRow["FIsKfPeriod"]);
        barcode.ExpPeriod = Convert.ToInt32(billRow["FKfPeriod"] ?? 0);
        // ProduceDate comes from the row's FKfDate and stays null when that is null.
        barcode.ProduceDate = billRow["FKfDate"] != null ? Convert.ToDateTime(billRow["FKfDate"]) : null;
        barcode.StockId = billRow["FStockId"]?.ToString() ?? "";
        barcode.StockNumber = billRow["FStockNumber"]?.ToString() ?? "";
        barcode.StockName = billRow["FStockName"]?.ToString() ?? "";
        barcode.StockLocId = billRow["FSpId"]?.ToString() ?? "";
        barcode.StockLocNumber = billRow["FSpNumber"]?.ToString() ?? "";
        barcode.StockLocName = billRow["FSpName"]?.ToString() ?? "";
        barcode.AuxPropId = billRow["FAuxPropID"]?.ToString() ?? "";
        barcode.AuxPropNumber = billRow["FAuxPropNumber"]?.ToString() ?? "";
        barcode.AuxPropName = billRow["FAuxPropName"]?.ToString() ?? "";
        barcode.IsInStock = true;
    }
}
