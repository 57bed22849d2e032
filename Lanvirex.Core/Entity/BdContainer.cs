/*
 * Maps Bd_Container: a tenant-scoped container with a 64-character code, a status and a required
 * build transaction number.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 容器（周转箱、托盘等），条码通过 BdBarcode.ContainerId 绑定到容器
/// </summary>
[SugarTable("Bd_Container", "容器")]
public class BdContainer : EntityTenant
{
    [SugarColumn(ColumnDescription = "编码", Length = 64)]
    public string Number { get; set; }

    [SugarColumn(ColumnDescription = "状态")]
    public BdContainerStatus Status { get; set; }

    [SugarColumn(ColumnDescription = "生成交易号")]
    public long BuildTranId { get; set; }
}
