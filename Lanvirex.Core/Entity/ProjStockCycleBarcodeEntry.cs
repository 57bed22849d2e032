/*
 * Maps one scanned barcode under a cycle-count line into Proj_StockCycleBarcodeEntry, with its own
 * material, batch, container and quantity, so a count line can be broken down per barcode.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 循环盘点条码明细
/// </summary>
[SugarTable("Proj_StockCycleBarcodeEntry", "循环盘点条码明细")]
public class ProjStockCycleBarcodeEntry : EntryEntityBase
{
    [SugarColumn(ColumnDescription = "条码Id")]
    public long BarcodeId { get; set; }

    [SugarColumn(ColumnDescription = "容器Id", IsNullable = true)]
    public long? ContainerId { get; set; }

    [SugarColumn(ColumnDescription = "物料Id")]
    public long MaterialId { get; set; }

    [SugarColumn(ColumnDescription = "批号", Length = 128, IsNullable = true)]
    public string BatchNo { get; set; }

    [SugarColumn(ColumnDescription = "数量")]
    public decimal Qty { get; set; }
}
