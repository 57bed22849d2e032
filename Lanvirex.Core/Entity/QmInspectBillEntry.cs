/*
 * One material line of an incoming inspection bill: its quantity, its NS warehouse and a full
 * reference back to the source bill line by key, number, Id, entry Id and sequence.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>来料检验单明细</summary>
[SugarTable(null, "来料检验单明细")]
public class QmInspectBillEntry : EntryEntityBase
{
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public decimal Qty { get; set; }
    public long NsWarehouseId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(NsWarehouseId))]
    public BdNSWarehouse NsWarehouse { get; set; }
    public string SrcBillKey { get; set; }
    public string SrcBillNo { get; set; }
    public int SrcBillEntrySeq { get; set; }
    public long SrcBillId { get; set; }
    public long SrcBillEntryId { get; set; }
}
