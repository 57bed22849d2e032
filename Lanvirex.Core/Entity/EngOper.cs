/*
 * Defines a production operation with its workshop, standard time, and flags for equipment,
 * cutter, inspection, outsourcing and station checks, plus the equipment lines it may use.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>工序</summary>
[SugarTable(null, "工序")]
public class EngOper : BdEntityBase
{
    public long? OperCategoryId { get; set; }
    public long? WorkshopId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WorkshopId))]
    public BdDepartment Workshop { get; set; }
    /// <summary>
    /// Read from the Workshop navigation and never stored, so both values are null unless the query
    /// included Workshop.
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public string WorkshopNumber => Workshop?.Number;
    [SugarColumn(IsIgnore = true)]
    public string WorkshopName => Workshop?.Name;
    /// <summary>标准工时（分钟）</summary>
    public decimal WorkTime { get; set; }
    /// <summary>
    /// The boolean flags default to false, so a new operation requires none of these checks until
    /// they are set.
    /// </summary>
    public bool NeedEquipment { get; set; }
    public bool NeedCutter { get; set; }
    public bool IsLastInspect { get; set; }
    public bool IsFirstInspect { get; set; }
    public bool IsOutSrc { get; set; }
    public bool IsPreOperStartCheck { get; set; }
    public bool IsCollectEquipmentImage { get; set; }
    public bool IsCheckPassStation { get; set; }
    public bool IsBindRawMaterialBarcode { get; set; }
    public bool IsEquipmentApiReceive { get; set; }
    /// <summary>
    /// Loads the EngOperEquipmentEntry lines whose Id equals this operation's key.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(EngOperEquipmentEntry.Id))]
    public List<EngOperEquipmentEntry> EquipmentEntries { get; set; }
}
