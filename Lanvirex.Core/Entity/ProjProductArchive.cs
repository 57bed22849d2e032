/*
 * Records one product archive row: the production order and bill of materials, the barcode with
 * its id and quantity, the material, batch and unit copied as text, the product quantity, and the
 * operator's id, code and name. MaterialId, UnitId and OperatorId are strings of up to 64
 * characters, while BarcodeId is a number.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 产品档案: a serial-numbered product and the barcode, order and material it was made from (written by the sub-ppbom handheld bill)
/// </summary>
[SugarTable("Proj_ProductArchive", "产品档案")]
public class ProjProductArchive : BdEntityBase
{
    [SugarColumn(ColumnDescription = "生产订单号", Length = 64, IsNullable = true)]
    public string MoBillNo { get; set; }
    [SugarColumn(ColumnDescription = "用料清单号", Length = 64, IsNullable = true)]
    public string PpbomBillNo { get; set; }
    [SugarColumn(ColumnDescription = "条码", Length = 128, IsNullable = true)]
    public string Barcode { get; set; }
    /// <summary>
    /// Qty and ProductQty are separate non-nullable decimals, so either reads 0 when unset.
    /// </summary>
    [SugarColumn(ColumnDescription = "数量")]
    public decimal Qty { get; set; }
    [SugarColumn(ColumnDescription = "条码Id")]
    public long BarcodeId { get; set; }
    /// <summary>
    /// Text of up to 64 characters even though it holds an id, so a numeric id must be formatted as
    /// a string before it is stored.
    /// </summary>
    [SugarColumn(ColumnDescription = "物料Id", Length = 64, IsNullable = true)]
    public string MaterialId { get; set; }
    [SugarColumn(ColumnDescription = "物料编码", Length = 64, IsNullable = true)]
    public string MaterialNumber { get; set; }
    [SugarColumn(ColumnDescription = "物料名称", Length = 256, IsNullable = true)]
    public string MaterialName { get; set; }
    [SugarColumn(ColumnDescription = "规格型号", Length = 256, IsNullable = true)]
    public string MaterialSpec { get; set; }
    [SugarColumn(ColumnDescription = "批号", Length = 64, IsNullable = true)]
    public string BatchNo { get; set; }
    [SugarColumn(ColumnDescription = "单位Id", Length = 64, IsNullable = true)]
    public string UnitId { get; set; }
    [SugarColumn(ColumnDescription = "单位编码", Length = 64, IsNullable = true)]
    public string UnitNumber { get; set; }
    [SugarColumn(ColumnDescription = "单位名称", Length = 64, IsNullable = true)]
    public string UnitName { get; set; }
    [SugarColumn(ColumnDescription = "产品数量")]
    public decimal ProductQty { get; set; }
    /// <summary>
    /// The operator is stored as a copied id, code and name, with no navigation property.
    /// </summary>
    [SugarColumn(ColumnDescription = "操作员Id", Length = 64, IsNullable = true)]
    public string OperatorId { get; set; }
    [SugarColumn(ColumnDescription = "操作员编码", Length = 64, IsNullable = true)]
    public string OperatorNumber { get; set; }
    [SugarColumn(ColumnDescription = "操作员名称", Length = 64, IsNullable = true)]
    public string OperatorName { get; set; }
}
