/*
 * Stores one measured inspection item of a first inspection. It holds the parent result id, the
 * inspection bill and order numbers, a pass flag and stage, and a compare code with measured,
 * target, lower and upper values. The item, method, standard, instrument and material references
 * are each copied as three text columns rather than declared as navigations.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 首检记录明细: ERP 质检方案的一个检验项目与实测值（Id 字段为 ERP 的内码）
/// </summary>
[SugarTable("Proj_QcSchemaEntry", "首检记录明细")]
public class ProjQcSchemaEntry : BdEntityBase
{
    /// <summary>
    /// Links the row to its ProjQcSchema parent by id; no navigation property is declared for this
    /// link.
    /// </summary>
    [SugarColumn(ColumnDescription = "首检方案Id")]
    public long ProjQcSchemaId { get; set; }

    [SugarColumn(ColumnDescription = "首检单号", Length = 64, IsNullable = true)]
    public string BillNo { get; set; }

    [SugarColumn(ColumnDescription = "生产订单号", Length = 64, IsNullable = true)]
    public string MoBillNo { get; set; }

    [SugarColumn(ColumnDescription = "是否合格")]
    public bool IsSuccess { get; set; }

    [SugarColumn(ColumnDescription = "阶段")]
    public int Stage { get; set; }

    /// <summary>
    /// Holds one of the codes listed in the column description, for example "7" for an interval, as
    /// text of up to 16 characters rather than as an enum.
    /// </summary>
    [SugarColumn(ColumnDescription = "比较符(1 = 2 > 3 >= 4 < 5 <= 6 <> 7 区间)", Length = 16, IsNullable = true)]
    public string CompareSymbol { get; set; }

    /// <summary>
    /// CheckQty, TargetValQ, DownLimitQ and UpLimitQ are non-nullable decimals, so an unset limit
    /// reads as 0, the same as a real limit of 0.
    /// </summary>
    [SugarColumn(ColumnDescription = "实测值")]
    public decimal CheckQty { get; set; }

    [SugarColumn(ColumnDescription = "目标值")]
    public decimal TargetValQ { get; set; }

    [SugarColumn(ColumnDescription = "下限")]
    public decimal DownLimitQ { get; set; }

    [SugarColumn(ColumnDescription = "上限")]
    public decimal UpLimitQ { get; set; }

    /// <summary>
    /// Text of up to 64 characters, with the matching code and name copied beside it.
    /// </summary>
    [SugarColumn(ColumnDescription = "检验项目Id", Length = 64, IsNullable = true)]
    public string InspectItemId { get; set; }
    [SugarColumn(ColumnDescription = "检验项目编码", Length = 64, IsNullable = true)]
    public string InspectItemNumber { get; set; }
    [SugarColumn(ColumnDescription = "检验项目名称", Length = 256, IsNullable = true)]
    public string InspectItemName { get; set; }

    [SugarColumn(ColumnDescription = "检验方法Id", Length = 64, IsNullable = true)]
    public string InspectMethodId { get; set; }
    [SugarColumn(ColumnDescription = "检验方法编码", Length = 64, IsNullable = true)]
    public string InspectMethodNumber { get; set; }
    [SugarColumn(ColumnDescription = "检验方法名称", Length = 256, IsNullable = true)]
    public string InspectMethodName { get; set; }

    [SugarColumn(ColumnDescription = "质量标准Id", Length = 64, IsNullable = true)]
    public string QualityStdId { get; set; }
    [SugarColumn(ColumnDescription = "质量标准编码", Length = 64, IsNullable = true)]
    public string QualityStdNumber { get; set; }
    [SugarColumn(ColumnDescription = "质量标准名称", Length = 256, IsNullable = true)]
    public string QualityStdName { get; set; }

    [SugarColumn(ColumnDescription = "检验仪器Id", Length = 64, IsNullable = true)]
    public string InspectInstrumentId { get; set; }
    [SugarColumn(ColumnDescription = "检验仪器编码", Length = 64, IsNullable = true)]
    public string InspectInstrumentNumber { get; set; }
    [SugarColumn(ColumnDescription = "检验仪器名称", Length = 256, IsNullable = true)]
    public string InspectInstrumentName { get; set; }

    [SugarColumn(ColumnDescription = "物料Id", Length = 64, IsNullable = true)]
    public string MaterialId { get; set; }
    [SugarColumn(ColumnDescription = "物料编码", Length = 64, IsNullable = true)]
    public string MaterialNumber { get; set; }
    [SugarColumn(ColumnDescription = "物料名称", Length = 256, IsNullable = true)]
    public string MaterialName { get; set; }

    /// <summary>
    /// A second material group, separate from MaterialId above, that adds a spec column the first
    /// group lacks.
    /// </summary>
    [SugarColumn(ColumnDescription = "明细物料Id", Length = 64, IsNullable = true)]
    public string DetailMaterialId { get; set; }
    [SugarColumn(ColumnDescription = "明细物料编码", Length = 64, IsNullable = true)]
    public string DetailMaterialNumber { get; set; }
    [SugarColumn(ColumnDescription = "明细物料名称", Length = 256, IsNullable = true)]
    public string DetailMaterialName { get; set; }
    [SugarColumn(ColumnDescription = "明细物料规格", Length = 256, IsNullable = true)]
    public string DetailMaterialSpec { get; set; }
}
