/*
 * One inspection item result on an inspection bill, with up to five readings stored as text, so
 * any numeric comparison needs parsing by the caller.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>检验单的检验项目结果</summary>
[SugarTable(null, "检验单明细")]
public class QmInspectEntry : EntryEntityBase
{
    public long InspectItemId { get; set; }
    public long InspectItemEntryId { get; set; }
    public string InspectData1 { get; set; }
    public string InspectData2 { get; set; }
    public string InspectData3 { get; set; }
    public string InspectData4 { get; set; }
    public string InspectData5 { get; set; }
}
