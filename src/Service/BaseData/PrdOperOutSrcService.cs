/*
 * On audit, adds each entry's Qty to the OutSrcQty of its PrdDispatch and of its PrdMiEntry. On
 * unaudit, subtracts it. Both go through one PostQty with sign 1 or -1, called after the base
 * hook.
 */
namespace Lanvirex.Application.Service.BaseData;

/// <summary>
/// 工序外协发出单：审核时把发出数量计入派工单与制令单工序的外协数量，反审核扣回。
/// </summary>
public class PrdOperOutSrcService : PrdBaseBillService<PrdOperOutSrc>, ITransient
{
    public PrdOperOutSrcService(IServiceProvider serviceProvider, SqlSugarRepository<PrdOperOutSrc> rep) : base(serviceProvider, rep)
    {
    }

    protected override void OnAfterAudit(PrdOperOutSrc entity)
    {
        base.OnAfterAudit(entity);
        PostQty(entity, 1);
    }

    protected override void OnAfterUnAudit(PrdOperOutSrc entity)
    {
        base.OnAfterUnAudit(entity);
        PostQty(entity, -1);
    }

    private void PostQty(PrdOperOutSrc entity, int sign)
    {
        // Entries already loaded on the entity are used. Otherwise they are read by the bill Id.
        var entries = entity.Entries ?? Rep.Change<PrdOperOutSrcEntry>().GetList(u => u.Id == entity.Id);
        foreach (var entry in entries)
        {
            // Example: Qty 5 with sign -1 lowers both OutSrcQty values by 5. A dispatch or process
            // entry that is not found is skipped on its own.
            var dispatch = Rep.Change<PrdDispatch>().GetFirst(u => u.Id == entry.DispatchId);
            if (dispatch != null)
            {
                dispatch.OutSrcQty += sign * entry.Qty;
                Rep.Change<PrdDispatch>().Update(dispatch);
            }
            var miEntry = Rep.Change<PrdMiEntry>().GetFirst(u => u.EntryId == entry.MiEntryId);
            if (miEntry != null)
            {
                miEntry.OutSrcQty += sign * entry.Qty;
                Rep.Change<PrdMiEntry>().Update(miEntry);
            }
        }
        // Each distinct dispatch is refreshed once, after every entry has been posted.
        ServiceProvider.GetService<PrdDispatchService>().RefreshStatus(entries.Select(u => u.DispatchId).Distinct().ToList());
    }
}
