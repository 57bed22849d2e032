/*
 * Records a wine addition to a tank, linked to a static storage-location row that holds the year
 * and capacity.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity.Plc;

/// <summary>
/// PLC加酒单（Modbus）：酒罐的加酒记录，关联库位静态数据
/// </summary>
[SugarTable("Plc_AddOrder_Modbus", "PLC加酒单")]
public class Plc_AddOrder_Modbus
{
    [SugarColumn(IsPrimaryKey = true, ColumnDescription = "主键Id")]
    public long Id { get; set; }

    [SugarColumn(ColumnDescription = "罐号", Length = 64)]
    public string TankNo { get; set; }

    /// <summary>
    /// A plain id of a Plc_WhLoc_Static_Modbus row; no navigation is declared, so joins must be
    /// written by hand.
    /// </summary>
    [SugarColumn(ColumnDescription = "库位静态数据Id")]
    public long PalletStaticId { get; set; }

    [SugarColumn(ColumnDescription = "酒品编码", Length = 64, IsNullable = true)]
    public string WineNo { get; set; }

    [SugarColumn(ColumnDescription = "酒品名称", Length = 256, IsNullable = true)]
    public string WineName { get; set; }
}
