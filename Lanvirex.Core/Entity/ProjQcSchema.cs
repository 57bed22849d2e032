/*
 * Holds a production order number and the first-inspection result enum for that order.
 */
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 首检方案结果: 一个生产订单一条，记录最近一次首检是否合格
/// </summary>
[SugarTable("Proj_QcSchema", "首检方案")]
public class ProjQcSchema : BdEntityBase
{
    [SugarColumn(ColumnDescription = "生产订单号", Length = 64, IsNullable = true)]
    public string MoBillNo { get; set; }

    [SugarColumn(ColumnDescription = "首检结果")]
    public ProjQcSchemaStatus Status { get; set; }
}
