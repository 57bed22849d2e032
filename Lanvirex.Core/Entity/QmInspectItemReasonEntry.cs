/*
 * Links a sub-item, through RelEntryId, to one defect type it may report; several rows give
 * several types.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>检验子项可选的不良类型</summary>
[SugarTable(null, "检验子项不良类型")]
public class QmInspectItemReasonEntry : EntryEntityBase
{
    /// <summary>检验子项的 EntryId</summary>
    public long RelEntryId { get; set; }
    public long DefectReasonTypeId { get; set; }
}
