/*
 * Gives schedule entries their requirement records: the entries of one bill on one line are loaded
 * with their requirements, and each entry gets a single requirement equal to its quantity.
 */
using Lanvirex.Core.Extension;
namespace Lanvirex.Application;

/// <summary>
/// 排程明细的日需求：每条排程明细默认有一条与其数量相同的需求记录。
/// </summary>
public class ApsService : ITransient
{
    private readonly SqlSugarRepository<ApsMiEntry> _rep;

    public ApsService(SqlSugarRepository<ApsMiEntry> rep)
    {
        _rep = rep;
    }

    /// <summary>
    /// 给排程单在该产线（OveridedDate 之后）的明细补上需求记录；replace 为 true 时先清掉已有的需求。
    /// </summary>
    public async Task ApsMiToApsMiEntry(ApsMiToApsMiEntryInput op, bool replace)
    {
        var entries = await _rep.AsQueryable().IncludeNavCol()
            .Where(r => r.ApsMiId == op.ApsMiId && r.LineId == op.LineId)
            .WhereIF(op.OveridedDate.HasValue, r => r.Date >= op.OveridedDate.Value)
            .ToListAsync();
        foreach (var entry in entries)
        {
            // With replace, old requirements are deleted and one new one is inserted; without it,
            // entries that already have requirements are skipped, so repeated calls do not add
            // duplicates.
            if (replace)
                await _rep.Change<ApsMiEntryRequire>().DeleteAsync(r => r.ApsMiEntryId == entry.Id);
            else if (entry.ApsMiEntryRequires?.Count > 0)
                continue;
            await _rep.Change<ApsMiEntryRequire>().InsertAsync(new ApsMiEntryRequire { ApsMiEntryId = entry.Id, Qty = entry.Qty });
        }
    }
}
