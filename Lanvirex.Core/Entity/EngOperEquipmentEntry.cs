/*
 * Holds one line for each piece of equipment an operation may use; the line is keyed by EntryId
 * and linked to the operation by Id.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>工序可用的设备</summary>
[SugarTable(null, "工序设备")]
public class EngOperEquipmentEntry : EntryEntityBase
{
    public long EquipmentId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(EquipmentId))]
    public EngEquipment Equipment { get; set; }
}
