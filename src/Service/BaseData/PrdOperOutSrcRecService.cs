/*
 * On audit, posts each recovery entry's quantities to its PrdOperOutSrcEntry and PrdMiEntry. On
 * unaudit, subtracts them again. Both go through PostQty, with sign 1 or -1, after the base hook
 * has run. The statuses of the affected dispatches are refreshed at the end.
 */
namespace Lanvirex.Application.Service.BaseData;

/// <summary>
/// 工序外协回收单：审核时累加外协发出单的回收数量、制令单工序的完工与合格数量
/// （完工即合格时回收数量全部合格，否则按填写的合格数量），反审核扣回。
/// </summary>
public class PrdOperOutSrcRecService : PrdBaseBillService<PrdOperOutSrcRec>, ITransient
{
    public PrdOperOutSrcRecService(IServiceProvider serviceProvider, SqlSugarRepository<PrdOperOutSrcRec> rep) : base(serviceProvider, rep)
    {
    }

    protected override void OnAfterAudit(PrdOperOutSrcRec entity)
    {
        base.OnAfterAudit(entity);
        PostQty(entity, 1);
    }

    protected override void OnAfterUnAudit(PrdOperOutSrcRec entity)
    {
        base.OnAfterUnAudit(entity);
        PostQty(entity, -1);
    }

    private void PostQty(PrdOperOutSrcRec entity, int sign)
    {
        // Entries already loaded on the entity are used as they are. Otherwise they are read by
        // the bill Id.
        var entries = entity.Entries ?? Rep.Change<PrdOperOutSrcRecEntry>().GetList(u => u.Id == entity.Id);
        foreach (var entry in entries)
        {
            // Example: with Qty 10 and QualifiedQty 8, 8 is posted as qualified. If
            // IsFinishEqQualified is set, all 10 count as qualified.
            var qualifiedQty = entry.IsFinishEqQualified ? entry.Qty : entry.QualifiedQty;
            // If the source entry is not found, that side is skipped, but the process entry is
            // still updated.
            var outSrcEntry = Rep.Change<PrdOperOutSrcEntry>().GetFirst(u => u.EntryId == entry.SrcBillEntryId);
            if (outSrcEntry != null)
            {
                outSrcEntry.RecQty += sign * entry.Qty;
                outSrcEntry.RecQualifiedQty += sign * qualifiedQty;
                Rep.Change<PrdOperOutSrcEntry>().Update(outSrcEntry);
            }
            // If the process entry is not found, only its update is skipped.
            var miEntry = Rep.Change<PrdMiEntry>().GetFirst(u => u.EntryId == entry.MiEntryId);
            if (miEntry != null)
            {
                miEntry.FinishQty += sign * entry.Qty;
                miEntry.QualifiedQty += sign * qualifiedQty;
                Rep.Change<PrdMiEntry>().Update(miEntry);
            }
        }
        // Each distinct DispatchId is refreshed once, after all entries have been posted.
        ServiceProvider.GetService<PrdDispatchService>().RefreshStatus(entries.Select(u => u.DispatchId).Distinct().ToList());
    }
}
