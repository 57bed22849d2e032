/*
 * Holds one inspection item of a plan, with its standard value, limits, tool and way of
 * inspecting, plus its own create and update audit fields kept apart from the base entity.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity.Qm;

/// <summary>检验方案的检验项</summary>
[SugarTable(null, "检验方案明细")]
public class QmInspectPlanEntry : EntryEntityBase
{
    public int InspectItem { get; set; }
    public int InspectItemSeq { get; set; }
    public long InspectMaterialCategoryEntryId { get; set; }
    public string InspectContent { get; set; }
    public string InspectStdValue { get; set; }
    public InspectWay? InspectWay { get; set; }
    public string Tool { get; set; }
    /// <summary>
    /// The upper and lower limits are text, so checking a measured value against them needs parsing
    /// by the caller.
    /// </summary>
    public string InspectToplimit { get; set; }
    public string InspectLowlimit { get; set; }
    public long? UnitId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }
    public string Memo { get; set; }
    public string Image { get; set; }
    public DateTime? EntryCreateTime { get; set; }
    public long? EntryCreateUserId { get; set; }
    public string EntryCreateUserName { get; set; }
    public DateTime? EntryUpdateTime { get; set; }
    public long? EntryUpdateUserId { get; set; }
    public string EntryUpdateUserName { get; set; }
}
