/*
 * Describes water treatment equipment with its type, model, external code and an optional location
 * loaded through WhLocId.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 水处理设备
/// </summary>
[SugarTable("Bd_WaterTreatment", "水处理设备")]
public class BdWaterTreatment : BdEntityBase
{
    /// <summary>
    /// These three strings declare no Length, so their column size is SqlSugar's default size for
    /// strings.
    /// </summary>
    [SugarColumn(ColumnDescription = "水处理类型", IsNullable = true)]
    public string WaterTreatmentType { get; set; }

    [SugarColumn(ColumnDescription = "规格型号", IsNullable = true)]
    public string Specification { get; set; }

    [SugarColumn(ColumnDescription = "外部编码", IsNullable = true)]
    public string EsCode { get; set; }

    [SugarColumn(ColumnDescription = "库位Id", IsNullable = true)]
    public long? WhLocId { get; set; }

    [SugarColumn(ColumnDescription = "库位")]
    [Navigate(NavigateType.OneToOne, nameof(WhLocId))]
    public BdWhLoc WhLoc { get; set; }
}
