/*
 * Marks each cutter on an audited cutter-out bill as out of stock, clears its area and location,
 * and copies the bill's OperId and order bill number onto it. Lines come from the loaded Entries
 * or, when those are null, from a query by bill Id. A missing cutter throws with its Id.
 */
namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

/// <summary>
/// 模具刀具出库单：审核后刀具出库（不再占库区、库位，出库行仍记着原库位），记下领用的工序、订单与出库日期。
/// </summary>
public class PrdCutterOutService : PrdBaseBillService<PrdCutterOut>, ITransient
{
    public PrdCutterOutService(IServiceProvider serviceProvider, SqlSugarRepository<PrdCutterOut> rep) : base(serviceProvider, rep)
    {
    }

    protected override void OnAfterAudit(PrdCutterOut entity)
    {
        base.OnAfterAudit(entity);
        foreach (var entry in entity.Entries ?? Rep.Change<PrdCutterOutEntry>().GetList(u => u.Id == entity.Id))
        {
            var cutter = Rep.Change<EngCutter>().GetFirst(u => u.Id == entry.CutterId) ?? throw Oops.Bah($"模具刀具Id[{entry.CutterId}]不存在");
            cutter.CutterStatus = EngCutterStatus.OutStock;
            cutter.WhAreaId = null;
            cutter.WhLocId = null;
            cutter.OperId = entity.OperId;
            cutter.OrderBillNo = entity.OrderBillNo;
            // A bill without a date stamps the local time of the audit.
            cutter.OutboundDate = entity.Date ?? DateTime.Now;
            Rep.Change<EngCutter>().Update(cutter);
        }
    }
}
