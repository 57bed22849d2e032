/*
 * Air compressor master data built on BdEntityBase, with type, model, outside code, repair timing
 * text and an optional storage location, and WhLoc loaded from the nullable WhLocId.
 * AirCompressorNumber and AirCompressorName are read-only, unmapped aliases of the inherited
 * Number and Name.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 空压机
/// </summary>
[SugarTable("Bd_AirCompressor", "空压机")]
public class BdAirCompressor : BdEntityBase
{
    [SugarColumn(ColumnDescription = "空压机类型", Length = 64, IsNullable = true)]
    public string AirCompressorType { get; set; }

    [SugarColumn(ColumnDescription = "规格型号", Length = 128, IsNullable = true)]
    public string Specification { get; set; }

    [SugarColumn(ColumnDescription = "外部编码", Length = 64, IsNullable = true)]
    public string EsCode { get; set; }

    [SugarColumn(ColumnDescription = "库位Id", IsNullable = true)]
    public long? WhLocId { get; set; }

    [SugarColumn(ColumnDescription = "库位")]
    [Navigate(NavigateType.OneToOne, nameof(WhLocId))]
    public BdWhLoc WhLoc { get; set; }

    /// <summary>
    /// Free text of up to 64 characters, not a parsed time value.
    /// </summary>
    [SugarColumn(ColumnDescription = "维修时间设定", Length = 64, IsNullable = true)]
    public string RepairTimeSetting { get; set; }

    /// <summary>空压机编码（报表用名）</summary>
    [SugarColumn(IsIgnore = true)]
    public string AirCompressorNumber => Number;

    /// <summary>空压机名称（报表用名）</summary>
    [SugarColumn(IsIgnore = true)]
    public string AirCompressorName => Name;
}
