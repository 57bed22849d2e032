/*
 * Constructs the production-order service and refreshes order status. RefreshStatus loads each
 * requested order and its entries ordered by operation number. It recomputes each entry's dispatch
 * quantity and operation status and saves the entries. It then derives the order's head and finish
 * quantities, order status and production status, and saves the order.
 */
namespace Lanvirex.Application;

/// <summary>
/// 生产制令单：构造与状态刷新。
/// </summary>
public partial class PrdMiService
{
    protected readonly UserManager _userManager;

    /// <summary>金蝶云星空接口</summary>
    protected K3CloudInterface K3CloudInterface => App.GetService<K3CloudInterface>(ServiceProvider);

    public PrdMiService(IServiceProvider serviceProvider, SqlSugarRepository<PrdMi> rep) : base(serviceProvider, rep)
    {
        // GetService returns null instead of throwing when UserManager is not registered.
        _userManager = serviceProvider.GetService<UserManager>();
    }

    /// <summary>
    /// 刷新制令单状态：工序的派工数量取未作废派工单之和；工序按完成数量（合格+不合格）对应用工数量定为已完工/已开工，
    /// 制令单取首道工序合格数为首道完工数、末道工序合格数为完工数，全部工序完工（或完结、取消）即为已完结。
    /// </summary>
    [NonAction]
    public void RefreshStatus(List<long> ids) => RefreshStatus(ids, false, null);

    /// <summary>
    /// 同上；hasNg 时按 qualifiedQtyOverrides（工序 EntryId → 合格数）先改写工序合格数，不良品不计入合格。
    /// </summary>
    [NonAction]
    public void RefreshStatus(List<long> ids, bool hasNg, Dictionary<long, decimal> qualifiedQtyOverrides)
    {
        foreach (var mi in Rep.AsQueryable().Where(u => ids.Contains(u.Id)).ToList())
        {
            // Entries link to the order through Id; sorting by OperNo makes the first and last
            // items the head and final operations.
            var entries = Rep.Change<PrdMiEntry>().GetList(u => u.Id == mi.Id).OrderBy(u => u.OperNo).ToList();
            if (hasNg && qualifiedQtyOverrides != null)
            {
                // Overrides change only the in-memory entries, so they feed the status logic below
                // and are saved with UpdateRange.
                foreach (var entry in entries.Where(u => qualifiedQtyOverrides.ContainsKey(u.EntryId)))
                    entry.QualifiedQty = qualifiedQtyOverrides[entry.EntryId];
            }
            var entryIds = entries.Select(u => u.EntryId).ToList();
            // One query fetches the non-cancelled dispatches for all entries of this order.
            var dispatches = Rep.Change<PrdDispatch>().GetList(u => entryIds.Contains(u.MiEntryId) && u.IsCancel == false);
            foreach (var entry in entries)
            {
                // 派工数量取未作废的派工单之和
                entry.DispatchQty = dispatches.Where(u => u.MiEntryId == entry.EntryId).Sum(u => u.DispatchQty);
                // Closed or cancelled entries still get their dispatch quantity but keep their
                // status.
                if (entry.OperStatus is PrdOperStatus.已完结 or PrdOperStatus.已取消) continue;
                var doneQty = entry.QualifiedQty + entry.UnqualifiedQty;
                // Example: with OperQty 100, 60 qualified plus 40 unqualified gives Finished, 30
                // done gives Started, and 0 done leaves the status unchanged. An OperQty of 0
                // never finishes here.
                if (entry.OperQty > 0 && doneQty >= entry.OperQty)
                    entry.OperStatus = PrdOperStatus.Finished;
                else if (doneQty > 0)
                    entry.OperStatus = PrdOperStatus.Started;
            }
            Rep.Change<PrdMiEntry>().UpdateRange(entries);

            // With no entries, both quantities become 0.
            mi.HeadFinishQty = entries.FirstOrDefault()?.QualifiedQty ?? 0;
            mi.FinishQty = entries.LastOrDefault()?.QualifiedQty ?? 0;
            // The Count guard matters because All is true on an empty list, which would close an
            // order that has no operations.
            if (entries.Count > 0 && entries.All(u => u.OperStatus is PrdOperStatus.Finished or PrdOperStatus.已完结 or PrdOperStatus.已取消))
                mi.Status = PrdMiStatus.已完结;
            else if (entries.Any(u => u.DispatchQty > 0 || u.QualifiedQty + u.UnqualifiedQty > 0 || u.OperStatus == PrdOperStatus.Started))
                mi.Status = PrdMiStatus.Producing;
            else
                mi.Status = PrdMiStatus.NotStarted;
            // 工单流程用的生产状态：审核后已下达，完结后已完工（强制关闭不变）
            if (mi.ProdStatus != PrdProdStatus.强制关闭)
                mi.ProdStatus = mi.Status == PrdMiStatus.已完结 ? PrdProdStatus.已完工
                    : mi.DocumentStatus == DocumentStatus.Approved ? PrdProdStatus.已下达 : PrdProdStatus.计划;
            // Each order is saved on its own inside the loop.
            Rep.Update(mi);
        }
    }
}
