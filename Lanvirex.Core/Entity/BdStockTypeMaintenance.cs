/*
 * Maps a stock point to its business type and in/out direction, both stored as enum values, plus
 * an optional location.
 */
using Lanvirex.Core.Enum.Plc;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 出入库类型维护：出入库点位（编码即 OPC 点位编码）的业务类型、出入库方向和库位
/// </summary>
[SugarTable("Bd_StockTypeMaintenance", "出入库类型维护")]
public class BdStockTypeMaintenance : BdEntityBase
{
    [SugarColumn(ColumnDescription = "业务类型")]
    public OpcBusinessType BusinessType { get; set; }

    [SugarColumn(ColumnDescription = "出入库业务")]
    public OpcInOutBiz InOutBiz { get; set; }

    /// <summary>
    /// Null leaves the point without a location, and WhLoc then stays null even when the navigation
    /// is included.
    /// </summary>
    [SugarColumn(ColumnDescription = "库位Id", IsNullable = true)]
    public long? WhLocId { get; set; }

    [SugarColumn(ColumnDescription = "库位")]
    [Navigate(NavigateType.OneToOne, nameof(WhLocId))]
    public BdWhLoc WhLoc { get; set; }
}
