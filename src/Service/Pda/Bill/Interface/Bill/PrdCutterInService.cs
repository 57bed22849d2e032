/*
 * Returns each cutter on an audited cutter-in bill to stock at the line's area and location. Lines
 * are the loaded Entries, or a query by bill Id when those are null.
 */
namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

/// <summary>
/// 模具刀具入库单：审核后刀具回到库中（入库库区、库位），已使用寿命加上本次完工数量。
/// </summary>
public class PrdCutterInService : PrdBaseBillService<PrdCutterIn>, ITransient
{
    public PrdCutterInService(IServiceProvider serviceProvider, SqlSugarRepository<PrdCutterIn> rep) : base(serviceProvider, rep)
    {
    }

    protected override void OnAfterAudit(PrdCutterIn entity)
    {
        base.OnAfterAudit(entity);
        foreach (var entry in entity.Entries ?? Rep.Change<PrdCutterInEntry>().GetList(u => u.Id == entity.Id))
        {
            var cutter = Rep.Change<EngCutter>().GetFirst(u => u.Id == entry.CutterId) ?? throw Oops.Bah($"模具刀具Id[{entry.CutterId}]不存在");
            cutter.CutterStatus = EngCutterStatus.InStock;
            cutter.WhAreaId = entry.WhAreaId;
            cutter.WhLocId = entry.WhLocId;
            // Used lifespan grows by the line's finish quantity: 120 used plus 30 finished gives
            // 150.
            cutter.LifespanUse += entry.FinishQty;
            Rep.Change<EngCutter>().Update(cutter);
        }
    }
}
