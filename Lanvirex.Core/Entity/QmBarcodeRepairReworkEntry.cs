/*
 * Lists one rework operation for a repair, by its operation sequence number and operation Id.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>条码维修单的返修工序</summary>
[SugarTable(null, "条码维修返修工序")]
public class QmBarcodeRepairReworkEntry : EntryEntityBase
{
    public int ReworkOperNo { get; set; }
    public long ReworkOperId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ReworkOperId))]
    public EngOper ReworkOper { get; set; }
}
