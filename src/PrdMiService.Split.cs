/*
 * Splits a production order in two. The unfinished quantity of its lowest-numbered operation
 * (operation quantity minus qualified quantity) goes to a new draft order that copies the source
 * header and gets entries built from the input route or the source's route. The new order is then
 * added and audited. The source order's entries and header quantity are cut down to that first
 * operation's qualified quantity, and unfinished barcodes reported on that operation are marked
 * scrapped. A split log row is inserted before the transaction context is committed.
 */
using Admin.NET.Core;
using Furion.FriendlyException;
using Mapster;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

public partial class PrdMiService : PrdBaseBillService<PrdMi>
{
    #region 操作 - 拆分生产单

    /// <summary>
    /// 操作 - 拆分生产单
    /// </summary>
    /// <param name="input"></param>
    [UnitOfWork]
    public async Task Split(PrdMiSplitInput input)
    {
        // Header and entries share the same Id, so input.Id selects both the order and all its
        // entry rows.
        var miSource = await Rep.GetByIdAsync(input.Id);  // 表头
        // Taken before any update so the log keeps the pre-split quantity; it is 0 when the order
        // is missing.
        decimal origQty = miSource?.Qty ?? 0; // 记录，便于日志

        if (miSource is null || miSource.Status == PrdMiStatus.已完结)
        {
            throw Oops.Bah("订单不存或者已完结");
        }

        // A null or zero route means the new order keeps the source order's route.
        if (input.RouteId is null or 0)
        {
            input.RouteId = miSource.RouteId;
        }

        // 获取第一条工序的记录，如果没记录，提示并退出
        var firstEntry = await Rep.Change<PrdMiEntry>().AsQueryable()
            .Where(f => f.Id == input.Id)
            .OrderBy(u => u.OperNo).FirstAsync();
        // Example: OperQty 100 and QualifiedQty 60 leave 40 to split; if they are equal, nothing
        // is split.
        if (firstEntry is null ||
            firstEntry.OperQty - firstEntry.QualifiedQty == 0)
        {
            throw Oops.Bah("没有可拆分的数量");
        }

        // 开启事务
        using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

        // 拆分出来的新的生产单
        var newMiId = YitIdHelper.NextId();
        // The copied header is reset so the split order starts unproduced, in draft and unprinted,
        // and OrigMiId links it back to the source.
        PrdMi newPrdMi = miSource.Adapt<PrdMi>();
        newPrdMi.Id = newMiId;
        newPrdMi.Status = PrdMiStatus.未生产;
        newPrdMi.DocumentStatus = DocumentStatus.草稿;
        newPrdMi.MadeQty = 0;
        newPrdMi.IsPrinted = false;
        newPrdMi.OrigMiId = input.Id;
        newPrdMi.RouteId = input.RouteId;
        newPrdMi.Entries = [];

        GenerateSplitBillNo(miSource, newPrdMi);

        // 拆分前的子表记录，生产没完工的，新生产单子表记录数量，改成完工的数量
        var origEntries = await Rep.Change<PrdMiEntry>().AsQueryable()
            .Where(f => f.Id == input.Id).ToListAsync();

        // 未完工的部分，拆出来形成新的生产单
        var unfinishedQty = firstEntry.OperQty - firstEntry.QualifiedQty;  // 未完工的数量
        // In the example above, the new order's quantity is 40.
        newPrdMi.Qty = unfinishedQty;

        // 将数量改为第一道工序完工的数量，包括后面工序
        foreach (var item in origEntries)
        {
            // Every entry, including later operations, gets the first operation's qualified
            // quantity (60 in the example), but only in memory until the OperQty-only update
            // below.
            item.OperQty = firstEntry.QualifiedQty;
        }

        // 按生产路线加载新的生产子表
        var route = await Rep.Context.Queryable<EngRoute>().IncludeNavCol().FirstAsync(u => u.Id == input.RouteId);
        // If no route is found, the new order is saved with no entries.
        if (route is not null)
        {
            foreach (var routeEntry in route.Entries)
            {
                // This runs a separate lookup for each route step; a missing operation falls back
                // to a default EngOper for the two barcode and image flags.
                var oper = Rep.Context.Queryable<EngOper>().First(f => f.Id == routeEntry.OperId)
                    ?? new EngOper();
                // Each new entry starts not started with the full split quantity. Most flags come
                // from the route step's loaded Oper, and two come from the lookup above.
                newPrdMi.Entries.Add(new PrdMiEntry
                {
                    EntryId = YitIdHelper.NextId(),
                    Id = newPrdMi.Id,
                    Seq = routeEntry.Seq,
                    OperStatus = PrdOperStatus.未开始,
                    OperNo = routeEntry.OperNo,
                    OperId = routeEntry.OperId,
                    Memo = routeEntry.Memo,
                    WorkTime = routeEntry.WorkTime,
                    NeedEquipment = routeEntry.Oper.NeedEquipment,
                    NeedCutter = routeEntry.Oper.NeedCutter,
                    IsLastInspect = routeEntry.Oper.IsLastInspect,
                    IsFirstInspect = routeEntry.Oper.IsFirstInspect,
                    IsOutSrc = routeEntry.Oper.IsOutSrc,
                    OperQty = unfinishedQty,
                    IsBindRawMaterialBarcode = oper.IsBindRawMaterialBarcode,
                    IsCollectEquipmentImage = oper.IsCollectEquipmentImage,
                    IsManualCreate = true // 这条记录，不是通过BOM创建！
                });
            }
        }
        // 写入新生产单
        await AddAsync(newPrdMi);

        // 立即审核生产单
        await AuditAsync(new IdsInput { Ids = [newMiId] });

        // 更新原始的生产单的子表
        await Rep.Change<PrdMiEntry>().AsUpdateable(origEntries)
            .UpdateColumns(static x => new { x.OperQty })
            .Where(x => x.Id == input.Id).ExecuteCommandAsync();

        // 更新到原来的数量中
        await Rep.AsUpdateable().SetColumns(x => x.Qty == firstEntry.QualifiedQty)
            .Where(x => x.Id == input.Id).ExecuteCommandAsync();

        // 绑定到工序一且未完工的条码，状态改为报废
        await Rep.Change<BdBarcode>().AsUpdateable().SetColumns(x => x.Status == BdBarcodeStatus.Scrapped)
            .Where(f => (f.SrcBillId == input.Id) && f.IsFinished == false && f.OperReportMiEntryId == firstEntry.EntryId).ExecuteCommandAsync();

        // 生产写日志
        PrdMiSplitLog prdMiSplitLog = new()
        {
            Id = YitIdHelper.NextId(),
            CreateTime = DateTime.Now,
            SplitQty = unfinishedQty,
            NewPrdMiId = newPrdMi.Id,
            NewRouteId = input.RouteId,
            OperId = firstEntry.OperId,
            PrdMiId = miSource.Id,
            Qty = origQty,
            RouteId = miSource.RouteId,
            CreateUserId = _userManager.UserId,
            CreateUserName = _userManager.RealName
        };
        // The log keeps the original and split quantities and the old and new route ids.
        await Rep.Change<PrdMiSplitLog>().InsertAsync(prdMiSplitLog);

        // Nothing made through this context is final until this commit.
        uow.Commit();
    }

    #endregion 操作 - 拆分生产单
}
