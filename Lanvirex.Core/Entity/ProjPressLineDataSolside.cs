/*
 * Holds one set of T1, T2, T3 and TD readings as text for a press-line record. The row is attached
 * to side one or side two by filling the matching nullable id column.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 压线数据的两侧测量值
/// </summary>
[SugarTable("Proj_PressLineDataSolside", "压线数据的两侧测量值")]
public class ProjPressLineDataSolside : EntityBaseId
{
    /// <summary>
    /// Both ids are nullable, so each can be left unset on its own.
    /// </summary>
    [SugarColumn(ColumnDescription = "压线数据Id(一侧)", IsNullable = true)]
    public long? Solside1Id { get; set; }

    [SugarColumn(ColumnDescription = "压线数据Id(二侧)", IsNullable = true)]
    public long? Solside2Id { get; set; }

    [SugarColumn(ColumnDescription = "T1", Length = 64, IsNullable = true)]
    public string T1 { get; set; }

    [SugarColumn(ColumnDescription = "T2", Length = 64, IsNullable = true)]
    public string T2 { get; set; }

    [SugarColumn(ColumnDescription = "T3", Length = 64, IsNullable = true)]
    public string T3 { get; set; }

    [SugarColumn(ColumnDescription = "TD", Length = 64, IsNullable = true)]
    public string TD { get; set; }
}
