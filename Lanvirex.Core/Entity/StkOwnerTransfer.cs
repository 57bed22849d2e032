/*
 * Describes an owner-transfer bill header. It holds the bill type, a required warehouse with its
 * number and name shortcuts, a push flag and external ids, and an Entries list of lines. It has no
 * status column of its own, unlike the outbound bills.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>货主转换单</summary>
[SugarTable(null, "货主转换单")]
public class StkOwnerTransfer : BillEntityBase
{
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BillType { get; set; }
    public long WarehouseId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WarehouseId))]
    public BdWarehouse Warehouse { get; set; }
    public string WarehouseNumber => Warehouse?.Number;
    public string WarehouseName => Warehouse?.Name;
    public PushFlag PushFlag { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string EsId { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string EsBillNo { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(StkOwnerTransferEntry.Id))]
    public List<StkOwnerTransferEntry> Entries { get; set; }
}
