/*
 * Lists pallet fields in an entity class that has no SugarTable attribute. PackageBarcode,
 * BuildTranId, Status, Qty and the three print fields match BarPackage columns of the same names
 * and types.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 托盘的数据形状（托盘保存为 BarPackage，包装通过 ParentPackageId 装入托盘；本类不建表）
/// </summary>
public class BarPallet : EntityTenant
{
    [SugarColumn(ColumnDescription = "托盘条码", Length = 128)]
    public string PackageBarcode { get; set; }

    [SugarColumn(ColumnDescription = "生成交易号")]
    public long BuildTranId { get; set; }

    [SugarColumn(ColumnDescription = "状态")]
    public int Status { get; set; }

    [SugarColumn(ColumnDescription = "数量")]
    public decimal Qty { get; set; }

    public int PrintedQty { get; set; }
    public DateTime? LastPrintTime { get; set; }
    public string LastPrintUserName { get; set; }
}
