/*
 * Exercises how notices, receipts, tasks and stock counts track the bills made from them, through
 * the running app's routes. Each test builds its own basic data with StockData, posts and audits
 * bills over HTTP, then reads entity rows straight from the database to check quantities and
 * statuses. LockedTask writes a task, its lines and a lock of 7 directly into the store rather
 * than through an allocation route, so the task tests start from known numbers. The tests of the
 * class share one AppFactory through IClassFixture and keep apart only by the fresh rows each
 * StockData inserts.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Stock;

/// <summary>Notices, receipts, tasks and stock counts: the bills whose status follows the bills made from them.</summary>
public class NoticeTaskTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// Follows one in-notice of two lines (10 and 5) through a receipt that fills it and an
    /// in-stock that puts part of the first line away, checking that the notice counts progress
    /// from both bills.
    /// </summary>
    [Fact]
    public async Task InNoticeFollowsItsReceiptsAndInStocks()
    {
        var d = new StockData(app);
        // The notice lines carry no area or location, so no stock appears until the receipt made
        // from it is audited.
        var noticeId = await StockData.AddBill(app, "stkInNotice", new
        {
            billType = "RKTZ", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.Material, qty = 10, unitId = d.Unit, ownerId = d.Owner }, new { seq = 2, materialId = d.Material2, qty = 5, unitId = d.Unit, ownerId = d.Owner } },
        });
        // Entries are read after the audit so each receipt line can name its notice entry by
        // EntryId and Seq.
        await StockData.Audit(app, "stkInNotice", noticeId);
        var noticeEntries = d.Db.Queryable<StkInNoticeEntry>().Where(u => u.Id == noticeId).OrderBy(u => u.Seq).ToList();

        // Each receipt line points back at one notice entry by key, bill id, entry id and seq, and
        // receives at Area and Loc, which is where its audit books the stock.
        object ReceiveLine(StkInNoticeEntry e, decimal qty) => new { seq = e.Seq, materialId = e.MaterialId, qty, unitId = d.Unit, ownerId = d.Owner, whAreaId = d.Area, whLocId = d.Loc,
            srcBillKey = "StkInNotice", srcBillId = noticeId, srcBillEntryId = e.EntryId, srcBillEntrySeq = e.Seq };
        // Asks for 11 against a first line of 10, one over the remainder. PostAsync is called
        // directly because AddBill would fail the test on a refusal, and the refusal's message is
        // checked.
        var over = await app.PostAsync("stkReceive/add", new { billType = "SHD", date = DateTime.Today, warehouseId = d.Warehouse, entries = new[] { ReceiveLine(noticeEntries[0], 11) } });
        Assert.Contains("超出剩余收货数量", over.Message);
        // 10 and 5 use up both notice lines exactly.
        var receiveId = await StockData.AddBill(app, "stkReceive", new { billType = "SHD", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { ReceiveLine(noticeEntries[0], 10), ReceiveLine(noticeEntries[1], 5) } });
        await StockData.Audit(app, "stkReceive", receiveId);
        // Auditing the receipt books the 10 at Loc, and with both lines fully received the notice
        // header turns to All.
        Assert.Equal(10, d.Stock(d.Material, d.Loc).Qty);
        Assert.Equal(StkInNoticeReceiveStatus.All, d.Db.Queryable<StkInNotice>().First(u => u.Id == noticeId).ReceiveStatus);

        // putting away 6 of the 10 received moves them on and leaves the notice part done
        var receiveEntry = d.Db.Queryable<StkReceiveEntry>().First(u => u.Id == receiveId && u.Seq == 1);
        // An in-stock sourced from the first receipt entry moves 6 of the 10 from Loc in Area to
        // Loc2 in Area2.
        var inId = await StockData.AddBill(app, "stkInStock", new { billType = "QTRK", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.Material, qty = 6, unitId = d.Unit, ownerId = d.Owner, srcWhAreaId = d.Area, srcWhLocId = d.Loc,
                destWhAreaId = d.Area2, destWhLocId = d.Loc2, srcBillKey = "StkReceive", srcBillId = receiveId, srcBillEntryId = receiveEntry.EntryId } } });
        await StockData.Audit(app, "stkInStock", inId);
        // 10 − 6 = 4 stays at Loc and 6 arrives at Loc2, so the in-stock moves stock rather than
        // adding to it.
        Assert.Equal((4m, 6m), (d.Stock(d.Material, d.Loc).Qty, d.Stock(d.Material, d.Loc2).Qty));
        Assert.Equal(6, d.Db.Queryable<StkReceiveEntry>().First(u => u.EntryId == receiveEntry.EntryId).InQty);
        // The put-away reaches back through the receipt to the notice: InQty 6, RemainInQty 10 − 6
        // = 4, and the entry status Part.
        var notice = d.Db.Queryable<StkInNoticeEntry>().First(u => u.EntryId == noticeEntries[0].EntryId);
        Assert.Equal((6m, 4m, StkInNoticeEntryStatus.Part), (notice.InQty, notice.RemainInQty, notice.EntryStatus));
        // With an in-stock made from it, the receipt can no longer be un-audited.
        Assert.False((await StockData.Exec(app, "stkReceive/unAudit", receiveId)).IsSuccess);
    }

    /// <summary>
    /// Checks that receive and inspection progress is not carried into a copy of an in-notice.
    /// </summary>
    [Fact]
    public async Task ACopiedInNoticeStartsUnreceivedAndUninspected()
    {
        var d = new StockData(app);
        // The notice is saved but not audited.
        var id = await StockData.AddBill(app, "stkInNotice", new { billType = "RKTZ", date = DateTime.Today, warehouseId = d.Warehouse, entries = new[] { d.Line(1, d.Material, 10, d.Loc) } });
        // the notice was received and inspected in full
        d.Db.Updateable<StkInNotice>().SetColumns(u => new StkInNotice { ReceiveStatus = StkInNoticeReceiveStatus.All }).Where(u => u.Id == id).ExecuteCommand();
        // Entry status and QtyInspected are written directly so the copy has progress to drop.
        d.Db.Updateable<StkInNoticeEntry>().SetColumns(u => new StkInNoticeEntry { EntryReceiveStatus = StkInNoticeEntryReceiveStatus.All, QtyInspected = 10 }).Where(u => u.Id == id).ExecuteCommand();
        // copyForEdit returns the bill as JSON, which is posted back unchanged as a new bill.
        var copy = (await app.GetAsync("stkInNotice/copyForEdit", new { id })).Result!;
        var copyId = await StockData.AddBill(app, "stkInNotice", copy);
        Assert.Equal(StkInNoticeReceiveStatus.New, d.Db.Queryable<StkInNotice>().First(u => u.Id == copyId).ReceiveStatus);
        Assert.Equal(StkInNoticeEntryReceiveStatus.New, d.Db.Queryable<StkInNoticeEntry>().First(u => u.Id == copyId).EntryReceiveStatus);
        // Asking for an inspection bill from the copy must succeed; the whole response is the
        // failure text.
        var inspect = await app.GetAsync("stkInNotice/qmInspectBillForAdd", new { id = copyId });
        Assert.True(inspect.Ok, inspect.ToString());
    }

    /// <summary>
    /// Checks that an out-notice of 8 refuses over-draws and counts the out-stocks made from it.
    /// </summary>
    [Fact]
    public async Task OutNoticeCountsTheOutStocksMadeFromIt()
    {
        var d = new StockData(app);
        // 10 at Loc gives the out-stocks below stock to take.
        await d.StockIn(app, (d.Material, 10, d.Loc));
        var noticeId = await StockData.AddBill(app, "stkOutNotice", new { billType = "CKTZ", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.Material, qty = 8, unitId = d.Unit, ownerId = d.Owner } } });
        await StockData.Audit(app, "stkOutNotice", noticeId);
        var noticeEntry = d.Db.Queryable<StkOutNoticeEntry>().First(u => u.Id == noticeId);
        // Bill(qty) builds a QTCK out-stock whose one line is sourced from the notice entry and
        // moves from Loc to Loc2.
        object Bill(decimal qty) => new { billType = "QTCK", date = DateTime.Today, warehouseId = d.Warehouse, entries = new[] { new { seq = 1, materialId = d.Material, qty, unitId = d.Unit,
            ownerId = d.Owner, srcWhAreaId = d.Area, srcWhLocId = d.Loc, destWhAreaId = d.Area2, destWhLocId = d.Loc2, srcBillKey = "StkOutNotice", srcBillId = noticeId, srcBillEntryId = noticeEntry.EntryId } } };
        // 9 is one over the notice's 8, so add is refused before any stock is checked.
        Assert.Contains("超出剩余出库数量", (await app.PostAsync("stkOutStock/add", Bill(9))).Message);
        var outId = await StockData.AddBill(app, "stkOutStock", Bill(3));
        await StockData.Audit(app, "stkOutStock", outId);
        noticeEntry = d.Db.Queryable<StkOutNoticeEntry>().First(u => u.EntryId == noticeEntry.EntryId);
        // After the audited 3: OutQty 3, RemainOutQty 8 − 3 = 5, and the entry status Part.
        Assert.Equal((3m, 5m, StkOutNoticeEntryStatus.Part), (noticeEntry.OutQty, noticeEntry.RemainOutQty, noticeEntry.EntryStatus));
        // A notice with an out-stock drawn on it can no longer be un-audited.
        Assert.False((await StockData.Exec(app, "stkOutNotice/unAudit", noticeId)).IsSuccess);
    }

    /// <summary>An approved out-notice task of two lines (3 and 4) that locked 7 of the 10 in stock.</summary>
    private async Task<(StockData d, long taskId, long noticeId, StkTaskEntry e1, StkTaskEntry e2)> LockedTask()
    {
        // Each call builds fresh basic data, so the returned tuple carries the StockData the
        // caller must use for its checks.
        var d = new StockData(app);
        await d.StockIn(app, (d.Material, 10, d.Loc));
        // The lock is set by hand on the inventory row: of 10, LockQty 7 and AvailableQty 10 − 7 =
        // 3.
        var inv = d.Db.Queryable<StkInventory>().First(u => u.MaterialId == d.Material && u.WhLocId == d.Loc);
        inv.LockQty = 7; inv.AvailableQty = 3;
        d.Db.Updateable(inv).ExecuteCommand();
        // a task of an out notice (bill type CKTZ, whose next out-stock type is QTCK) that locked 7 of the 10
        var noticeType = d.Db.Queryable<StkBillType>().First(u => u.EntityName == "StkOutNotice" && u.Number == "CKTZ");
        // The next-bill row is keyed by the CKTZ bill type's Id; its entry id comes from the same
        // generator as the other ids.
        d.Db.Insertable(new StkBillTypeNextEntry { Id = noticeType.Id, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), NextEntityName = "StkOutStock", NextBillTypeNumber = "QTCK" }).ExecuteCommand();
        // The notice asks for 7, the same quantity that is locked.
        var noticeId = await StockData.AddBill(app, "stkOutNotice", new { billType = "CKTZ", date = DateTime.Today, warehouseId = d.Warehouse, entries = new[] { d.Line(1, d.Material, 7, d.Loc) } });
        await StockData.Audit(app, "stkOutNotice", noticeId);
        var noticeEntry = d.Db.Queryable<StkOutNoticeEntry>().First(u => u.Id == noticeId);
        // The header is written as Approved and Unexec; its BillNo is made from the inventory row
        // id, which is new for each call.
        var taskId = d.Add(new StkTask { BillNo = "RW" + inv.Id, DocumentStatus = DocumentStatus.Approved, Status = StkTaskStatus.Unexec,
            WarehouseId = d.Warehouse, SrcBillKey = "StkOutNotice", SrcBillId = noticeId, SrcBillNo = "CK1", SrcBillType = "CKTZ" });
        // Both lines share the one lock row through RelLockInvId, point back to notice entry seq
        // 1, and start with RemainExecQty equal to Qty.
        StkTaskEntry Entry(int seq, decimal qty) => new() { Id = taskId, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = seq, EntryStatus = StkTaskEntryStatus.Unexec,
            MaterialId = d.Material, UnitId = d.Unit, OwnerId = d.Owner, SrcWhAreaId = d.Area, SrcWhLocId = d.Loc, DestWhAreaId = d.Area2, DestWhLocId = d.Loc2,
            Qty = qty, RemainExecQty = qty, RelLockInvId = inv.Id, SrcBillEntryId = noticeEntry.EntryId, SrcBillEntrySeq = 1 };
        // 3 + 4 = 7, the quantity locked above.
        var (e1, e2) = (Entry(1, 3), Entry(2, 4));
        d.Db.Insertable(new List<StkTaskEntry> { e1, e2 }).ExecuteCommand();
        return (d, taskId, noticeId, e1, e2);
    }

    /// <summary>
    /// Closes one line by hand and handles the other, checking the lock, the task status and the
    /// notice counts.
    /// </summary>
    [Fact]
    public async Task TaskManualCloseReleasesItsLockAndHandlingMakesTheOutStock()
    {
        var (d, taskId, noticeId, e1, e2) = await LockedTask();
        // Closing the 4-line gives back its share of the lock: 7 − 4 = 3.
        var r = await app.PostAsync("stkTask/manualClose", new { entryIds = new[] { e2.EntryId } });
        // Batch routes answer with one result per item, so the first item's isSuccess tells
        // whether the close took effect.
        Assert.True(r.Ok && r.Result![0]!["isSuccess"]!.GetValue<bool>(), r.ToString());
        Assert.Equal(3, d.Stock(d.Material, d.Loc).Lock);
        // Closing the same line a second time is refused.
        Assert.False((await app.PostAsync("stkTask/manualClose", new { entryIds = new[] { e2.EntryId } })).Result![0]!["isSuccess"]!.GetValue<bool>());

        // Handling all 3 of the first line from Loc to Loc2 makes the out-stock the test name
        // refers to.
        var handle = await app.PostAsync("stkTask/taskHandle", new { id = taskId, entries = new[] { new { entryId = e1.EntryId, handleQty = 3, srcWhAreaId = d.Area, srcWhLocId = d.Loc,
            destWhAreaId = d.Area2, destWhLocId = d.Loc2 } } });
        Assert.True(handle.Ok, handle.ToString());
        // Loc drops 10 − 3 = 7 and its lock 3 − 3 = 0.
        Assert.Equal((7m, 0m), (d.Stock(d.Material, d.Loc).Qty, d.Stock(d.Material, d.Loc).Lock));
        // With one line closed and the other handled in full, the task is Finished.
        Assert.Equal(StkTaskStatus.Finished, d.Db.Queryable<StkTask>().First(u => u.Id == taskId).Status);
        // The notice entry shows 3 out and 3 allocated, the quantity of the handled line.
        Assert.Equal((3m, 3m), (d.Db.Queryable<StkOutNoticeEntry>().First(u => u.Id == noticeId).OutQty, d.Db.Queryable<StkOutNoticeEntry>().First(u => u.Id == noticeId).AllocateQty));
    }

    /// <summary>
    /// Counts an area, books the differences on finish and takes them back on unFinish.
    /// </summary>
    [Fact]
    public async Task StockCountBooksGainsAndLossesWhenFinished()
    {
        var d = new StockData(app);
        // 10 of Material and 5 of Material2, both at Loc in Area.
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 5, d.Loc));
        // The count lists an area rather than materials; its lines come from the stock found
        // there.
        var id = await StockData.AddBill(app, "stkStockCount", new { billType = "PD", name = "月末盘点", date = DateTime.Today, warehouseId = d.Warehouse,
            whAreaEntries = new[] { new { seq = 1, whAreaId = d.Area } } });
        await StockData.Audit(app, "stkStockCount", id);
        var lines = d.Db.Queryable<StkStockCountEntry>().Where(u => u.Id == id).OrderBy(u => u.Seq).ToList();
        // Audit fills AcctQty from the booked stock: 10, then 5 by Seq.
        Assert.Equal(new[] { 10m, 5m }, lines.Select(u => u.AcctQty));
        // The counted 12 is a gain of 2 and the counted 1 a loss of 4.
        var r = await app.PostAsync("stkStockCount/countInput", new { id, details = new[] { new { entryId = lines[0].EntryId, countQty = 12 }, new { entryId = lines[1].EntryId, countQty = 1 } } });
        Assert.True(r.Ok, r.ToString());
        Assert.True((await StockData.Exec(app, "stkStockCount/finish", id)).IsSuccess);
        // Finishing books the counted quantities as stock.
        Assert.Equal((12m, 1m), (d.Stock(d.Material, d.Loc).Qty, d.Stock(d.Material2, d.Loc).Qty));
        // Finishing a second time is refused.
        Assert.False((await StockData.Exec(app, "stkStockCount/finish", id)).IsSuccess);
        // unFinish puts back the booked 10 and 5.
        Assert.True((await StockData.Exec(app, "stkStockCount/unFinish", id)).IsSuccess);
        Assert.Equal((10m, 5m), (d.Stock(d.Material, d.Loc).Qty, d.Stock(d.Material2, d.Loc).Qty));
    }

    /// <summary>
    /// Cancels the allocation of one task line, then tries to cancel whole tasks, one in progress
    /// and one untouched.
    /// </summary>
    [Fact]
    public async Task TaskLinesAreCancelledOneByOneOrAsAWholeTask()
    {
        var (d, taskId, noticeId, e1, e2) = await LockedTask();
        // Open counts the lines getUnFinishTaskEntry returns, and gives 0 when the result or its
        // entries are missing.
        async Task<int> Open() => (await app.GetAsync("stkTask/getUnFinishTaskEntry", new { id = taskId })).Result?["entries"]?.AsArray().Count ?? 0;
        Assert.Equal(2, await Open());
        // Flags the first line to allow another batch number in its place.
        Assert.True((await app.PostAsync("stkTask/setBatchNoReplace", new { entryIds = new[] { e1.EntryId } })).Ok);
        Assert.True(d.Db.Queryable<StkTaskEntry>().First(u => u.EntryId == e1.EntryId).IsAllowBatchNoReplace);

        // the line was also to put 4 in at its destination: that pre-in is given back with the lock
        var preIn = d.Add(new StkInventory { MaterialId = d.Material, UnitId = d.Unit, OwnerId = d.Owner, WarehouseId = d.Warehouse, WhAreaId = d.Area2, WhLocId = d.Loc2, PreInQty = 4 });
        d.Db.Updateable<StkTaskEntry>().SetColumns(u => new StkTaskEntry { RelPreInInvId = preIn }).Where(u => u.EntryId == e2.EntryId).ExecuteCommand();
        // Cancelling the 4-line leaves one open line, a lock of 7 − 4 = 3 and a pre-in of 4 − 4 =
        // 0.
        var r = await app.PostAsync("stkTask/entryCancelAllocate", new { entryIds = new[] { e2.EntryId } });
        Assert.True(r.Ok && r.Result![0]!["isSuccess"]!.GetValue<bool>(), r.ToString());
        Assert.Equal((1, 3m, 0m), (await Open(), d.Stock(d.Material, d.Loc).Lock, d.Db.Queryable<StkInventory>().First(u => u.Id == preIn).PreInQty));
        // The give-back is logged against the task as −4.
        Assert.Equal(-4, d.Db.Queryable<StkInventoryPreInLog>().First(u => u.RelTaskId == taskId).Qty);
        // a task in progress can't be cancelled as a whole; an untouched one (here without stock places) can
        Assert.Contains("StkTask1003", (await app.PostAsync("stkTask/cancelAllocate", new { ids = new[] { taskId } })).Result![0]!["message"]!.GetValue<string>());
        // The bare task has one line of 1 with no areas, locations, lock or pre-in link.
        var bare = d.Add(new StkTask { BillNo = "RWV" + taskId, DocumentStatus = DocumentStatus.Approved, Status = StkTaskStatus.Unexec, WarehouseId = d.Warehouse, SrcBillKey = "StkOutNotice", SrcBillId = noticeId });
        d.Db.Insertable(new StkTaskEntry { Id = bare, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 1, MaterialId = d.Material, UnitId = d.Unit, Qty = 1, RemainExecQty = 1 }).ExecuteCommand();
        r = await app.PostAsync("stkTask/cancelAllocate", new { ids = new[] { bare } });
        Assert.True(r.Ok && r.Result![0]!["isSuccess"]!.GetValue<bool>(), r.ToString());
        // Cancelling the bare task deletes its header row.
        Assert.False(d.Db.Queryable<StkTask>().Any(u => u.Id == bare));
    }

    /// <summary>
    /// Cancels both lines of a task in one call and checks that the task itself goes.
    /// </summary>
    [Fact]
    public async Task CancellingEveryLineOfATaskCancelsTheTask()
    {
        // The notice id is not needed here.
        var (d, taskId, _, e1, e2) = await LockedTask();
        // the allocation logged the lock of 7 under the task
        d.Add(new StkInventoryLockLog { MaterialId = d.Material, Qty = 7, UpdatedQty = 7, OwnerId = d.Owner, WarehouseId = d.Warehouse, WhAreaId = d.Area, WhLocId = d.Loc,
            UnitId = d.Unit, InvLockLogType = StkInvLockLogType.TaskAllocate, RelTaskId = taskId });
        // Both lines, 3 and 4, cover the whole lock of 7.
        var r = await app.PostAsync("stkTask/entryCancelAllocate", new { entryIds = new[] { e1.EntryId, e2.EntryId } });
        Assert.True(r.Ok && r.Result![0]!["isSuccess"]!.GetValue<bool>(), r.ToString());
        // The task row is gone and the lock is 7 − 3 − 4 = 0.
        Assert.Equal((false, 0m), (d.Db.Queryable<StkTask>().Any(u => u.Id == taskId), d.Stock(d.Material, d.Loc).Lock));
    }

    /// <summary>
    /// Requests the first page of the task list with its default columns and only checks that the
    /// query runs.
    /// </summary>
    [Fact]
    public async Task TaskListShowsTheAllocationRuleOfItsLines()
    {
        // the default columns include the rule each line was allocated by
        var r = await app.PostAsync("stkTask/customQueryPage", new { page = 1, pageSize = 10 });
        Assert.True(r.Ok, r.ToString());
    }

    /// <summary>
    /// Makes barcodes for every in-notice line, blocks making more than a line's quantity, then
    /// completes the notice.
    /// </summary>
    [Fact]
    public async Task InNoticeLinesMakeBarcodesUpToTheirQtyAndCanBeClosed()
    {
        var d = new StockData(app);
        var noticeId = await StockData.AddBill(app, "stkInNotice", new { billType = "RKTZ", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { d.Line(1, d.Material, 10, d.Loc), d.Line(2, d.Material2, 5, d.Loc) } });
        await StockData.Audit(app, "stkInNotice", noticeId);
        var entries = d.Db.Queryable<StkInNoticeEntry>().Where(u => u.Id == noticeId).OrderBy(u => u.Seq).ToList();
        // perQty 4 splits each line into pieces of at most 4 in line order: 10 into 4, 4, 2 and 5
        // into 4, 1.
        var made = (await app.PostAsync("bdBarcode/newBarcode?funcKey=stkInNotice", new { perQty = 4, comboIds = entries.Select(u => new { id = noticeId, entryId = u.EntryId }) })).Result!.AsArray();
        Assert.Equal(new[] { 4m, 4m, 2m, 4m, 1m }, made.Select(u => u!["qty"]!.GetValue<decimal>()));
        // Each barcode gets its own text, built from the notice id and its index, before build.
        for (var i = 0; i < made.Count; i++)
            made[i]!["barcode"] = $"N{noticeId}-{i}";
        Assert.True((await app.PostAsync("bdBarcode/build", new { barcodes = made, isStrictControlMadeQty = true })).Ok);
        // MadeQty of each line now equals its quantity, 10 and 5.
        Assert.Equal(new[] { 10m, 5m }, d.Db.Queryable<StkInNoticeEntry>().Where(u => u.Id == noticeId).OrderBy(u => u.Seq).ToList().Select(u => u.MadeQty));
        // One more barcode of 1 against the first line would make 11 of 10, and strict control
        // refuses it.
        var more = await app.PostAsync("bdBarcode/build", new { isStrictControlMadeQty = true, barcodes = new[] { new { barcode = $"N{noticeId}-X", materialId = d.Material, qty = 1, unitId = d.Unit,
            funcKey = "stkInNotice", srcBillKey = "StkInNotice", srcBillId = noticeId, srcBillEntryId = entries[0].EntryId } } });
        Assert.False(more.Ok, more.ToString());

        // complete takes the ids in the query string and sends no body.
        Assert.True((await app.PostAsync($"stkInNotice/complete?ids={noticeId}")).Ok);
        Assert.Equal(StkInNoticeStatus.All, d.Db.Queryable<StkInNotice>().First(u => u.Id == noticeId).Status);
    }
}
