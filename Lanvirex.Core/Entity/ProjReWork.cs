/*
 * Records one rework event. It holds the date and shift, rework bill number, line code, name and
 * spec, operation and defect numbers, the defect found with its position and description, the bad
 * quantity and handling, and a memo. It also records the material and batch, the barcode and its
 * id, the rework card, the operator and the production order.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 返工记录
/// </summary>
[SugarTable("Proj_ReWork", "返工记录")]
public class ProjReWork : BdEntityBase
{
    /// <summary>
    /// Declared as a non-nullable DateTime, so an unset date reads as DateTime.MinValue in code.
    /// </summary>
    [SugarColumn(ColumnDescription = "日期", IsNullable = true)]
    public DateTime Date { get; set; }

    [SugarColumn(ColumnDescription = "班次", Length = 16, IsNullable = true)]
    public string Classes { get; set; }

    /// <summary>
    /// As the column descriptions show, ReWorkBrand holds the rework bill number and LineBrand
    /// holds the line code.
    /// </summary>
    [SugarColumn(ColumnDescription = "返工单号", Length = 64, IsNullable = true)]
    public string ReWorkBrand { get; set; }

    [SugarColumn(ColumnDescription = "线体编码", Length = 64, IsNullable = true)]
    public string LineBrand { get; set; }

    [SugarColumn(ColumnDescription = "线体名称", Length = 128, IsNullable = true)]
    public string LineBrandName { get; set; }

    [SugarColumn(ColumnDescription = "线体规格", Length = 128, IsNullable = true)]
    public string LineBrandSpec { get; set; }

    [SugarColumn(ColumnDescription = "工序号", Length = 64, IsNullable = true)]
    public string OperNo { get; set; }

    [SugarColumn(ColumnDescription = "缺陷编号", Length = 64, IsNullable = true)]
    public string DefectNo { get; set; }

    [SugarColumn(ColumnDescription = "发现缺陷", Length = 256, IsNullable = true)]
    public string FindDefect { get; set; }

    [SugarColumn(ColumnDescription = "缺陷位置", Length = 256, IsNullable = true)]
    public string DefectPosition { get; set; }

    [SugarColumn(ColumnDescription = "缺陷描述", Length = 512, IsNullable = true)]
    public string DefectDescription { get; set; }

    /// <summary>
    /// A long, so the bad quantity is counted in whole units, unlike the decimal quantities
    /// elsewhere in these entities.
    /// </summary>
    [SugarColumn(ColumnDescription = "不良数量")]
    public long BadQty { get; set; }

    [SugarColumn(ColumnDescription = "处理方式", Length = 128, IsNullable = true)]
    public string HandleMode { get; set; }

    [SugarColumn(ColumnDescription = "备注", Length = 512, IsNullable = true)]
    public string Memo { get; set; }

    /// <summary>
    /// MaterialId and BarcodeId are required numbers, while the code, name and text columns beside
    /// them are nullable copies.
    /// </summary>
    [SugarColumn(ColumnDescription = "物料Id")]
    public long MaterialId { get; set; }

    [SugarColumn(ColumnDescription = "物料编码", Length = 64, IsNullable = true)]
    public string MaterialNumber { get; set; }

    [SugarColumn(ColumnDescription = "物料名称", Length = 256, IsNullable = true)]
    public string MaterialName { get; set; }

    [SugarColumn(ColumnDescription = "规格型号", Length = 256, IsNullable = true)]
    public string MaterialSpec { get; set; }

    [SugarColumn(ColumnDescription = "批号", Length = 128, IsNullable = true)]
    public string BatchNo { get; set; }

    [SugarColumn(ColumnDescription = "条码", Length = 128, IsNullable = true)]
    public string Barcode { get; set; }

    [SugarColumn(ColumnDescription = "条码Id")]
    public long BarcodeId { get; set; }

    /// <summary>
    /// Up to 64 characters, separate from the rework bill number held in ReWorkBrand.
    /// </summary>
    [SugarColumn(ColumnDescription = "返工卡号", Length = 64, IsNullable = true)]
    public string ReWorkCardNo { get; set; }

    [SugarColumn(ColumnDescription = "操作员", Length = 128, IsNullable = true)]
    public string Operator { get; set; }

    [SugarColumn(ColumnDescription = "生产订单号", Length = 64, IsNullable = true)]
    public string MoBillNo { get; set; }
}
