/*
 * Moves each cutter on an audited transfer bill to the line's destination area and location. Lines
 * are read from Entries or, when those are null, by bill Id, and an unknown cutter Id throws.
 */
namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

/// <summary>
/// 模具刀具调拨单：审核后刀具移到目标库区、库位。
/// </summary>
public class PrdCutterTransferService : PrdBaseBillService<PrdCutterTransfer>, ITransient
{
    public PrdCutterTransferService(IServiceProvider serviceProvider, SqlSugarRepository<PrdCutterTransfer> rep) : base(serviceProvider, rep)
    {
    }

    protected override void OnAfterAudit(PrdCutterTransfer entity)
    {
        base.OnAfterAudit(entity);
        foreach (var entry in entity.Entries ?? Rep.Change<PrdCutterTransferEntry>().GetList(u => u.Id == entity.Id))
        {
            var cutter = Rep.Change<EngCutter>().GetFirst(u => u.Id == entry.CutterId) ?? throw Oops.Bah($"模具刀具Id[{entry.CutterId}]不存在");
            // Cutter status and lifespan stay as they are.
            cutter.WhAreaId = entry.DestWhAreaId;
            cutter.WhLocId = entry.DestWhLocId;
            Rep.Change<EngCutter>().Update(cutter);
        }
    }
}
