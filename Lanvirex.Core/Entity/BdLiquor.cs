/*
 * Liquor base data holding MES and SAP codes, an aroma type, a type, an optional alcohol degree
 * and an optional unit navigation.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 酒品
/// </summary>
[SugarTable("Bd_Liquor", "酒品")]
public class BdLiquor : BdEntityBase
{
    [SugarColumn(ColumnDescription = "MES编码", IsNullable = true)]
    public string MesCode { get; set; }

    [SugarColumn(ColumnDescription = "SAP编码", IsNullable = true)]
    public string SapCode { get; set; }

    [SugarColumn(ColumnDescription = "香型", IsNullable = true)]
    public string AromaType { get; set; }

    [SugarColumn(ColumnDescription = "类型", IsNullable = true)]
    public string Type { get; set; }

    [SugarColumn(ColumnDescription = "酒精度", IsNullable = true)]
    public decimal? AlcoholDegree { get; set; }

    /// <summary>
    /// Unlike BdMaterial.UnitId, this Id is nullable, so a liquor record may have no unit, and Unit
    /// then loads nothing.
    /// </summary>
    [SugarColumn(ColumnDescription = "单位Id", IsNullable = true)]
    public long? UnitId { get; set; }

    [SugarColumn(ColumnDescription = "单位")]
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }
}
