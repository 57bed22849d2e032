/*
 * Holds a flat tank inventory row that carries tank and area codes and names as text rather than
 * foreign keys, plus two optional level alarm thresholds.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 酒罐库存台账：酒罐、所在库区与液位报警值
/// </summary>
[SugarTable("Bd_TankInventory", "酒罐库存台账")]
public class BdTankInventory
{
    /// <summary>
    /// The class has no base type, and IsIdentity is not declared, so the database does not
    /// generate this key and the caller sets it.
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnDescription = "主键Id")]
    public long Id { get; set; }

    [SugarColumn(ColumnDescription = "酒罐编码", Length = 64, IsNullable = true)]
    public string TankNumber { get; set; }

    [SugarColumn(ColumnDescription = "酒罐名称", Length = 256, IsNullable = true)]
    public string TankName { get; set; }

    [SugarColumn(ColumnDescription = "库区编码", Length = 64, IsNullable = true)]
    public string WhLocNumber { get; set; }

    [SugarColumn(ColumnDescription = "库区名称", Length = 256, IsNullable = true)]
    public string WhLocName { get; set; }

    /// <summary>
    /// The high and high-high thresholds are independent nullable values; nothing here requires the
    /// second to exceed the first.
    /// </summary>
    [SugarColumn(ColumnDescription = "高液位报警值", IsNullable = true)]
    public decimal? HighLevelAlertValue { get; set; }

    [SugarColumn(ColumnDescription = "高高液位报警值", IsNullable = true)]
    public decimal? HighHighLevelAlertValue { get; set; }

    /// <summary>
    /// Declared directly because the class inherits no base type that could supply a delete flag.
    /// </summary>
    [SugarColumn(ColumnDescription = "是否删除")]
    public bool IsDeleted { get; set; }
}
