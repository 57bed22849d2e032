/*
 * Holds one integer requirement quantity for a schedule entry, joined to
 * ApsMiEntry.ApsMiEntryRequires through ApsMiEntryId.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>排程明细的日需求数量</summary>
[SugarTable(null, "排程明细需求")]
public class ApsMiEntryRequire : EntityTenant
{
    public long ApsMiEntryId { get; set; }
    public int Qty { get; set; }
}
