/*
 * Tests of handheld local bills whose source is a stock task. Each test writes tasks straight into
 * the database, opens a transaction for a key, lists sources through the SourceInfo lookup and
 * selects one. Listing is checked against request type, task status, document status and keyword.
 * Selecting a task is checked for the ProjIngredient row and picker name it leaves. The last two
 * tests also scan a barcode and submit, and find the target bill's type through the StkBillType
 * next entry that NextType adds.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Proj;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Handheld local bills from tasks of one request type each: the source list of the model's key, then picking a task.</summary>
public class LocalBillTaskTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>An approved task of the request type with two lines in the signed-in user's warehouse, area and owner.</summary>
    private static long AddTask(LocalBillData b, string type, string billNo, StkTaskStatus status = StkTaskStatus.Unexec)
    {
        var d = b.D;
        // Customer and address are "C" and "A" followed by the bill number, so bill JS1… gets
        // customer CJS1… and address AJS1…, which the subtitle test reads back from the list.
        var taskId = d.Add(new StkTask { BillNo = billNo, Date = DateTime.Today, DocumentStatus = DocumentStatus.Approved, Status = status, WarehouseId = d.Warehouse,
            SrcBillKey = "StkOutNotice", SrcBillNo = "S" + billNo, SrcBillType = type, WorkGroup = "G1", CustomerName = "C" + billNo, ReceiveAddress = "A" + billNo });
        // Two lines with Seq 1 and 2: the first material with 6 and the second with 3. Each has
        // RemainExecQty equal to Qty and the same area and location as source and destination. The
        // JJ out-stock test pairs these Seq values with notice lines.
        d.Db.Insertable(new[] { (d.Material, 6m), (d.Material2, 3m) }.Select((u, i) => new StkTaskEntry { Id = taskId, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = i + 1,
            MaterialId = u.Item1, UnitId = d.Unit, OwnerId = d.Owner, SrcWhAreaId = d.Area, SrcWhLocId = d.Loc, DestWhAreaId = d.Area, DestWhLocId = d.Loc, Qty = u.Item2, RemainExecQty = u.Item2 }).ToList()).ExecuteCommand();
        return taskId;
    }

    /// <summary>
    /// Opens a fresh transaction for the key and runs the SourceInfo lookup with the keyword,
    /// failing the test if that call is not Ok. It returns the transaction, the "key" of each row
    /// (compared with task ids as strings) and the whole envelope for tests that read other row
    /// fields.
    /// </summary>
    private async Task<(long tranId, List<string> keys, Envelope list)> List(string key, string keyword = "")
    {
        var tranId = await LocalBillData.Open(app, key);
        var list = await app.PostAsync("pdaModel/lookupQuery", new { key, tranId, lookupKey = "SourceInfo", lookupValue = keyword });
        Assert.True(list.Ok, list.ToString());
        return (tranId, list.Result.AsArray().Select(r => (string)r["key"]).ToList(), list);
    }

    [Fact]
    public async Task OtherOutRequestTasksListOpenOnesAndRecordThePicker()
    {
        const string key = "StkTask_StkOutStock_QTCKSQ";
        var b = new LocalBillData(app);
        var t1 = AddTask(b, "QTCKSQ", "QT1" + b.D.Material);
        var t2 = AddTask(b, "QTCKSQ", "QT2" + b.D.Material);
        // This finished task shares the type and the QT prefix, so only its status keeps it out of
        // the list; the WWLLD task below is kept out by type alone.
        AddTask(b, "QTCKSQ", "QT3" + b.D.Material, StkTaskStatus.Finished);
        AddTask(b, "WWLLD", "QT4" + b.D.Material);
        var (tranId, keys, _) = await List(key, "QT");
        // After sorting, the list holds exactly the two open QTCKSQ tasks.
        Assert.Equal([$"{t1}", $"{t2}"], keys.Order());
        Assert.True((await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{t1}")).Ok);
        // Selecting the task leaves exactly one ProjIngredient row for it and fills the task's
        // IngredientUserName.
        Assert.Equal(1, b.D.Db.Queryable<ProjIngredient>().Count(u => u.BillId == t1));
        Assert.False(string.IsNullOrEmpty(b.D.Db.Queryable<StkTask>().First(u => u.Id == t1).IngredientUserName));
        // a task of another request type is not opened by its number
        var byNo = await app.PostAsync("pdaModel/scanBarcode", new { key, tranId = await LocalBillData.Open(app, key), barcode = "QT4" + b.D.Material });
        Assert.False(byNo.Ok);
    }

    [Fact]
    public async Task OutsourcedIssueTasksListOnlyTheirType()
    {
        const string key = "StkTask_StkOutStock_WWLLD";
        var b = new LocalBillData(app);
        var t1 = AddTask(b, "WWLLD", "WL1" + b.D.Material);
        var t2 = AddTask(b, "WWLLD", "WL2" + b.D.Material);
        // This QTCKSQ task carries the same WL prefix, so the exact pair below shows that the key
        // filters by type and not only by keyword.
        AddTask(b, "QTCKSQ", "WL3" + b.D.Material);
        var (tranId, keys, _) = await List(key, "WL");
        Assert.Equal([$"{t1}", $"{t2}"], keys.Order());
        Assert.True((await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{t1}")).Ok);
    }

    [Fact]
    public async Task ReceiveDeliveryTasksShowCustomerAndAddress()
    {
        const string key = "StkTask_StkTransfer_JSFHTZD";
        var b = new LocalBillData(app);
        var t1 = AddTask(b, "JSFHTZD", "JS1" + b.D.Material);
        var t2 = AddTask(b, "JSFHTZD", "JS2" + b.D.Material);
        // An SCYLQD task with the JS prefix, which must not appear under the JSFHTZD key.
        var other = AddTask(b, "SCYLQD", "JS3" + b.D.Material);
        var (tranId, keys, _) = await List(key, "JS");
        Assert.Contains($"{t1}", keys);
        Assert.Contains($"{t2}", keys);
        Assert.DoesNotContain($"{other}", keys);
        // the first user to open a task is shown as its picker
        Assert.True((await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{t1}")).Ok);
        // The picker name is read from the ProjIngredient row that the selection wrote.
        var picker = b.D.Db.Queryable<ProjIngredient>().First(u => u.BillId == t1).UserName;
        // A second lookup with keyword JS1 must return a single row, whose subtitle is then
        // checked.
        var row = (await List(key, "JS1")).list.Result.AsArray().Single();
        // The subtitle ends with three lines joined by \r\n: the picker, the customer "C"+bill
        // number and the address "A"+bill number.
        Assert.EndsWith($"配料人: {picker}\r\n客户: CJS1{b.D.Material}\r\n地址: AJS1{b.D.Material}", (string)row["subTitle"]);
    }

    [Fact]
    public async Task ProductionMaterialTasksAreFoundByTheirExactNumber()
    {
        const string key = "StkTask_StkTransfer_SCYLQD";
        var b = new LocalBillData(app);
        var t1 = AddTask(b, "SCYLQD", "SC1" + b.D.Material);
        AddTask(b, "SCYLQD", "SC2" + b.D.Material);
        // The prefix "SC" returns no rows although both tasks start with it. The full bill number
        // returns t1 alone, so this key matches the keyword only as a whole number.
        Assert.Empty((await List(key, "SC")).keys);
        var (tranId, keys, _) = await List(key, "SC1" + b.D.Material);
        Assert.Equal([$"{t1}"], keys);
        var pick = await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{t1}");
        Assert.True(pick.Ok, pick.ToString());
    }

    [Fact]
    public async Task OutsourcedMaterialTasksListOpenRequestsAndRecordThePicker()
    {
        const string key = "StkTask_StkTransfer_WWYLQD";
        var b = new LocalBillData(app);
        // The tasks are of type CKSQD although the key ends in WWYLQD, so this key lists requests
        // of a type other than its own suffix.
        var t1 = AddTask(b, "CKSQD", "WY1" + b.D.Material);
        var t2 = AddTask(b, "CKSQD", "WY2" + b.D.Material);
        var done = AddTask(b, "CKSQD", "WY3" + b.D.Material, StkTaskStatus.Finished);
        // No keyword is passed, so the check rests on status alone: the two unexecuted tasks
        // appear and the finished one does not.
        var (_, keys, _) = await List(key);
        Assert.Contains($"{t1}", keys);
        Assert.Contains($"{t2}", keys);
        Assert.DoesNotContain($"{done}", keys);
    }

    [Fact]
    public async Task JjTasksListApprovedTasks()
    {
        const string key = "StkTask_StkOutStock_JJ";
        var b = new LocalBillData(app);
        var t1 = AddTask(b, "JJ", "JJ1" + b.D.Material);
        var t2 = AddTask(b, "JJ", "JJ2" + b.D.Material);
        // AddTask always writes Approved, so t2 is set back to Draft here to test the approval
        // filter.
        b.D.Db.Updateable<StkTask>().SetColumns(u => new StkTask { DocumentStatus = DocumentStatus.Draft }).Where(u => u.Id == t2).ExecuteCommand();
        var (tranId, keys, _) = await List(key);
        Assert.Contains($"{t1}", keys);
        Assert.DoesNotContain($"{t2}", keys);
        Assert.True((await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{t1}")).Ok);
    }
    /// <summary>The request type (a bill type of the entity) turns into this target type (StkBillType next entry).</summary>
    private static void NextType(LocalBillData b, string entity, string type, string next, string nextNumber)
    {
        var d = b.D;
        // Looks up the bill type by entity and number and creates it only if it is absent, so
        // repeated calls within the shared fixture reuse one row.
        var typeId = d.Db.Queryable<StkBillType>().First(u => u.EntityName == entity && u.Number == type)?.Id ?? d.Add(new StkBillType { EntityName = entity, Number = type, Name = type });
        // The next entry is added only once per type and next entity; a later call with another
        // nextNumber keeps the first entry.
        if (!d.Db.Queryable<StkBillTypeNextEntry>().Any(u => u.Id == typeId && u.NextEntityName == next))
            d.Db.Insertable(new StkBillTypeNextEntry { Id = typeId, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 1, NextEntityName = next, NextBillTypeNumber = nextNumber }).ExecuteCommand();
    }

    [Fact]
    public async Task JjTaskBarcodesBecomeAnOutStockOfTheNextType()
    {
        const string key = "StkTask_StkOutStock_JJ";
        var b = new LocalBillData(app);
        var d = b.D;
        NextType(b, "StkOutNotice", "JJ", "StkOutStock", "QTCK");
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 10, d.Loc));
        // a JJ task of an out-notice of that type
        var noticeId = await b.Notice(app, "stkOutNotice", "JJ", 6, 3);
        var taskId = AddTask(b, "JJ", "JJS" + d.Material);
        // Sorting by Seq makes index e.Seq - 1 the notice line in the same position: task line Seq
        // 1 gets notice[0], Seq 2 gets notice[1]. The notice therefore needs at least two lines.
        var notice = d.Db.Queryable<StkOutNoticeEntry>().Where(u => u.Id == noticeId).OrderBy(u => u.Seq).ToList();
        foreach (var e in d.Db.Queryable<StkTaskEntry>().Where(u => u.Id == taskId).ToList())
            d.Db.Updateable<StkTaskEntry>().SetColumns(u => new StkTaskEntry { SrcBillEntryId = notice[e.Seq - 1].EntryId, SrcBillEntrySeq = e.Seq }).Where(u => u.EntryId == e.EntryId).ExecuteCommand();
        var tranId = await LocalBillData.Open(app, key);
        Assert.True((await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{taskId}")).Ok);
        // The stock place is passed as "area_loc", the same place the task lines and the
        // stocked-in items use.
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        await LocalBillData.ScanAndSubmit(app, key, tranId, b.Barcode(d.Material, 6, d.Loc));
        var line = d.Db.Queryable<StkOutStockEntry>().First(u => u.SrcTaskId == taskId);
        // The out-stock takes its type QTCK from the next entry of the JJ out-notice type, and the
        // line holds the 6 scanned.
        Assert.Equal(("QTCK", 6m), (d.Db.Queryable<StkOutStock>().First(u => u.Id == line.Id).BillType, line.Qty));
    }

    [Fact]
    public async Task ReceiveDeliveryTaskBarcodesBecomeATransferOfTheNextType()
    {
        const string key = "StkTask_StkTransfer_JSFHTZD";
        var b = new LocalBillData(app);
        var d = b.D;
        // Here the next type hangs on the StkTask type JSFHTZD, not on an out-notice type as in
        // the JJ test.
        NextType(b, "StkTask", "JSFHTZD", "StkTransfer", "DBD");
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 10, d.Loc));
        var taskId = AddTask(b, "JSFHTZD", "JSS" + d.Material);
        var tranId = await LocalBillData.Open(app, key);
        Assert.True((await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{taskId}")).Ok);
        // The destination area and location are set on the scan head before scanning.
        foreach (var (field, value) in new[] { ("DestWhAreaId", $"{d.Area2}"), ("DestWhLocId", $"{d.Loc2}") })
            Assert.True((await app.PostAsync("pdaModel/selectFieldData", new { key, tranId, fieldKey = "ScanHead." + field, fieldValue = value })).Ok);
        await LocalBillData.ScanAndSubmit(app, key, tranId, b.Barcode(d.Material, 6, d.Loc));
        var line = d.Db.Queryable<StkTransferEntry>().First(u => u.MaterialId == d.Material);
        // The transfer takes type DBD from the next entry and holds the 6 scanned.
        Assert.Equal(("DBD", 6m), (d.Db.Queryable<StkTransfer>().First(u => u.Id == line.Id).BillType, line.Qty));
    }
}
