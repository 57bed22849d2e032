/*
 * Records one inspection item result in a report: the same item, standard and limit fields as a
 * plan entry, plus the measured text in ActualTest and a nullable JudgmentResult.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity.Qm;

/// <summary>检验报告的检验项结果</summary>
[SugarTable(null, "检验报告明细")]
public class QmInspectionReportEntry : EntryEntityBase
{
    public int InspectItem { get; set; }
    public int InspectItemSeq { get; set; }
    public long InspectMaterialCategoryEntryId { get; set; }
    public string InspectContent { get; set; }
    public string InspectStdValue { get; set; }
    public string ActualTest { get; set; }
    public JudgmentResult? JudgmentResult { get; set; }
    public InspectWay? InspectWay { get; set; }
    public string Tool { get; set; }
    public string InspectToplimit { get; set; }
    public string InspectLowlimit { get; set; }
    /// <summary>
    /// Only the unit Id is stored; unlike the plan entry there is no Unit navigation, so the unit
    /// has to be looked up separately.
    /// </summary>
    public long? UnitId { get; set; }
    public string Memo { get; set; }
    public DateTime? EntryCreateTime { get; set; }
    public long? EntryCreateUserId { get; set; }
    public string EntryCreateUserName { get; set; }
    public DateTime? EntryUpdateTime { get; set; }
    public long? EntryUpdateUserId { get; set; }
    public string EntryUpdateUserName { get; set; }
}
