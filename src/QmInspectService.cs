/*
 * Inspection bill service that takes its bill operations from QmBaseBillService and adds one query
 * listing the operations a rework may go back to.
 */
namespace Lanvirex.Application;

/// <summary>
/// 检验单服务（首检、巡检、维修检验等）：增删改、审核沿用单据基类，另提供返修可选的工序。
/// </summary>
public class QmInspectService : QmBaseBillService<QmInspect>, ITransient
{
    public QmInspectService(IServiceProvider serviceProvider, SqlSugarRepository<QmInspect> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// 返修可选的工序：制令单中工序号不大于申请工序号的工序，按工序号排列。
    /// </summary>
    public async Task<List<QmInspectReworkOperInfo>> GetReworkOperList(long miId, int applyOperNo)
    {
        // Reads the process entries of the bill whose Id is miId, up to and including applyOperNo.
        // Example: entries 10, 20, 30 and 40 with applyOperNo 30 return 10, 20 and 30 in that
        // order. The left join keeps an entry whose operation is missing, with null number and
        // name.
        return await Rep.Change<PrdMiEntry>().AsQueryable()
            .LeftJoin<EngOper>((e, o) => e.OperId == o.Id)
            .Where((e, o) => e.Id == miId && e.OperNo <= applyOperNo)
            .OrderBy((e, o) => e.OperNo)
            .Select((e, o) => new QmInspectReworkOperInfo
            {
                OperId = e.OperId,
                OperNo = e.OperNo,
                OperNumber = o.Number,
                OperName = o.Name
            })
            .ToListAsync();
    }
}
