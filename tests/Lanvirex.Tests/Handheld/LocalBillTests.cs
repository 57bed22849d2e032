/*
 * Tests of handheld local bills driven through the pdaModel HTTP endpoints. A transaction is
 * opened for a key, a source bill is selected through SourceInfo and a stock place through Stock
 * as "area_loc", barcodes are scanned and the transaction is submitted. The target bill's lines
 * are then read from the database. Keys starting with an underscore have no source: their target
 * type and, for transfers, destination are set on ScanHead fields with selectFieldData. The last
 * test instead builds labels from a notice line through pdaModel/create and the "build" submit.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Tests.Stock;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Handheld local bills: pick a source bill of the program, scan barcodes onto its lines, submit the target bill.</summary>
public class LocalBillTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// Key of the in-notice to in-stock flow, shared by three tests.
    /// </summary>
    private const string InNoticeInStock = "StkInNotice_StkInStock";

    [Fact]
    public async Task InNoticeBarcodesBecomeAnInStock()
    {
        var b = new LocalBillData(app);
        var d = b.D;
        // The notice is of type QTRKD, and 10 and 5 are the quantities the scans below are
        // measured against.
        var noticeId = await b.Notice(app, "stkInNotice", "QTRKD", 10, 5);
        var tranId = await LocalBillData.Open(app, InNoticeInStock);
        // An empty lookup value is sent, and the new notice must be among the returned rows.
        var list = await app.PostAsync("pdaModel/lookupQuery", new { key = InNoticeInStock, tranId, lookupKey = "SourceInfo", lookupValue = "" });
        Assert.Contains(list.Result.AsArray(), r => (string)r["key"] == $"{noticeId}");
        var source = await LocalBillData.Select(app, InNoticeInStock, tranId, "SourceInfo", $"{noticeId}");
        Assert.True(source.Ok, source.ToString());
        var stock = await LocalBillData.Select(app, InNoticeInStock, tranId, "Stock", $"{d.Area}_{d.Loc}");
        Assert.True(stock.Ok, stock.ToString());
        // Scanning 6 against the 10 given to the notice is accepted, so a scan need not fill the
        // line.
        var s1 = await LocalBillData.Scan(app, InNoticeInStock, tranId, b.Barcode(d.Material, 6));
        Assert.True(s1.Ok, s1.ToString());
        var s2 = await LocalBillData.Scan(app, InNoticeInStock, tranId, b.Barcode(d.Material2, 5));
        Assert.True(s2.Ok, s2.ToString());
        var submit = await LocalBillData.Submit(app, InNoticeInStock, tranId);
        Assert.True(submit.Ok, submit.ToString());
        var lines = d.Db.Queryable<StkInStockEntry>().Where(u => u.SrcBillId == noticeId).ToList();
        // Each in-stock line keeps its scanned quantity and has d.Loc, the selected Stock place,
        // as destination.
        Assert.Equal([(d.Material, 6m, d.Loc), (d.Material2, 5m, d.Loc)], lines.OrderBy(u => u.Seq).Select(u => (u.MaterialId, u.Qty, u.DestWhLocId)));
    }

    [Fact]
    public async Task OutNoticeBarcodesInStockBecomeAnOutStock()
    {
        const string key = "StkOutNotice_StkOutStock";
        var b = new LocalBillData(app);
        var d = b.D;
        // Both materials are stocked in first, so the out-stock has quantity at d.Loc to take
        // from.
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 10, d.Loc));
        var noticeId = await b.Notice(app, "stkOutNotice", "QTCKD", 8, 4);
        var tranId = await LocalBillData.Open(app, key);
        Assert.True((await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{noticeId}")).Ok);
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        // Outbound barcodes name d.Loc as their location, the same place selected as Stock.
        var s1 = await LocalBillData.Scan(app, key, tranId, b.Barcode(d.Material, 8, d.Loc));
        Assert.True(s1.Ok, s1.ToString());
        Assert.True((await LocalBillData.Scan(app, key, tranId, b.Barcode(d.Material2, 4, d.Loc))).Ok);
        var submit = await LocalBillData.Submit(app, key, tranId);
        Assert.True(submit.Ok, submit.ToString());
        var lines = d.Db.Queryable<StkOutStockEntry>().Where(u => u.SrcBillId == noticeId).ToList();
        // Each out-stock line holds the full quantity given to the notice: 8 and 4.
        Assert.Equal([(d.Material, 8m), (d.Material2, 4m)], lines.OrderBy(u => u.Seq).Select(u => (u.MaterialId, u.Qty)));
    }

    [Fact]
    public async Task ScansOffTheNoticeOrTwiceAreRefused()
    {
        var b = new LocalBillData(app);
        var d = b.D;
        var noticeId = await b.Notice(app, "stkInNotice", "QTRKD", 10, 5);
        var tranId = await LocalBillData.Open(app, InNoticeInStock);
        // "1" is not the id of the notice, so selecting it is refused with the source-not-found
        // message.
        Assert.Contains("没有找到源单", (await LocalBillData.Select(app, InNoticeInStock, tranId, "SourceInfo", "1")).Message);
        await LocalBillData.Select(app, InNoticeInStock, tranId, "SourceInfo", $"{noticeId}");
        await LocalBillData.Select(app, InNoticeInStock, tranId, "Stock", $"{d.Area}_{d.Loc}");
        // The batch material is not on the notice, so no line matches its barcode.
        Assert.Contains("没有匹配的明细行", (await LocalBillData.Scan(app, InNoticeInStock, tranId, b.Barcode(d.BatchMaterial, 1))).Message);
        var code = b.Barcode(d.Material, 4);
        Assert.True((await LocalBillData.Scan(app, InNoticeInStock, tranId, code)).Ok);
        // Scanning the same barcode a second time is refused with a message containing Pda1015.
        Assert.Contains("Pda1015", (await LocalBillData.Scan(app, InNoticeInStock, tranId, code)).Message);
        // A new label of 7 after the accepted 4 would make 11, above the 10 given to the notice,
        // and is refused with a message containing Pda1014.
        Assert.Contains("Pda1014", (await LocalBillData.Scan(app, InNoticeInStock, tranId, b.Barcode(d.Material, 7))).Message);
    }

    [Fact]
    public async Task InNoticeBarcodesBecomeAReceipt()
    {
        var b = new LocalBillData(app);
        var d = b.D;
        // An SLTZD notice goes to a receipt, and the scans below fill both quantities exactly (10
        // and 5).
        var noticeId = await b.Notice(app, "stkInNotice", "SLTZD", 10, 5);
        var tranId = await LocalBillData.Open(app, "StkInNotice_StkReceive");
        Assert.True((await LocalBillData.Select(app, "StkInNotice_StkReceive", tranId, "SourceInfo", $"{noticeId}")).Ok);
        Assert.True((await LocalBillData.Select(app, "StkInNotice_StkReceive", tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        Assert.True((await LocalBillData.Scan(app, "StkInNotice_StkReceive", tranId, b.Barcode(d.Material, 10))).Ok);
        Assert.True((await LocalBillData.Scan(app, "StkInNotice_StkReceive", tranId, b.Barcode(d.Material2, 5))).Ok);
        var submit = await LocalBillData.Submit(app, "StkInNotice_StkReceive", tranId);
        Assert.True(submit.Ok, submit.ToString());
        var receipt = d.Db.Queryable<StkReceiveEntry>().Where(u => u.SrcBillId == noticeId).ToList();
        Assert.Equal([(d.Material, 10m), (d.Material2, 5m)], receipt.OrderBy(u => u.Seq).Select(u => (u.MaterialId, u.Qty)));
    }

    [Fact]
    public async Task BarcodesWithoutSourceBecomeAnOutStockOfTheChosenType()
    {
        const string key = "_StkOutStock";
        var b = new LocalBillData(app);
        var d = b.D;
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 10, d.Loc));
        var tranId = await LocalBillData.Open(app, key);
        // With no source bill, the out-stock's type is set on ScanHead.DestBillType before the
        // stock place and scans.
        Assert.True((await app.PostAsync("pdaModel/selectFieldData", new { key, tranId, fieldKey = "ScanHead.DestBillType", fieldValue = "QTCK" })).Ok);
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        await LocalBillData.ScanAndSubmit(app, key, tranId, b.Barcode(d.Material, 3, d.Loc), b.Barcode(d.Material2, 2, d.Loc));
        var lines = d.Db.Queryable<StkOutStockEntry>().Where(u => u.MaterialId == d.Material || u.MaterialId == d.Material2).ToList();
        // Ordering by the boolean puts the first material first, because false sorts before true.
        Assert.Equal([(d.Material, 3m), (d.Material2, 2m)], lines.OrderBy(u => u.MaterialId == d.Material2).Select(u => (u.MaterialId, u.Qty)));
    }

    [Fact]
    public async Task BarcodesBecomeAnInboundAdjustment()
    {
        const string key = "_StkAdjustmentIn";
        var b = new LocalBillData(app);
        var d = b.D;
        var tranId = await LocalBillData.Open(app, key);
        // The inbound adjustment type KCTZRK is chosen the same way.
        Assert.True((await app.PostAsync("pdaModel/selectFieldData", new { key, tranId, fieldKey = "ScanHead.DestBillType", fieldValue = "KCTZRK" })).Ok);
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        await LocalBillData.ScanAndSubmit(app, key, tranId, b.Barcode(d.Material, 4), b.Barcode(d.Material2, 1));
        var lines = d.Db.Queryable<StkAdjustmentEntry>().Where(u => u.MaterialId == d.Material || u.MaterialId == d.Material2).ToList();
        // Adjustment lines store the location as WhLocId, taken from the Stock selection since
        // these barcodes carry none.
        Assert.Equal([(d.Material, 4m, d.Loc), (d.Material2, 1m, d.Loc)], lines.OrderBy(u => u.MaterialId == d.Material2).Select(u => (u.MaterialId, u.Qty, u.WhLocId)));
    }

    [Fact]
    public async Task BarcodesBecomeAnOutboundAdjustmentOfADecreaseType()
    {
        const string key = "_StkAdjustmentOut";
        var b = new LocalBillData(app);
        var d = b.D;
        await d.StockIn(app, (d.Material, 10, d.Loc));
        // First throws if no StkAdjustment type numbered KCTZCK exists.
        var outType = d.Db.Queryable<StkBillType>().First(u => u.EntityName == "StkAdjustment" && u.Number == "KCTZCK");
        Assert.True((await app.GetAsync("stkBillTypeExt/getExtStkAdjustment", new { id = outType.Id })).Ok);
        // Direction 1 is saved in the type's extension settings. After that, the lookups below
        // list KCTZCK under "Decrease" and KCTZRK only under "Increase".
        Assert.True((await app.PostAsync("stkBillTypeExt/save", new { id = outType.Id, settingJson = "{\"Direction\":1}" })).Ok);
        // the bill-type lookups of the adjustment models name the direction "Increase" / "Decrease"
        async Task<List<string>> Types(string direction) => (await app.PostAsync("bdModel/lookupQuery?key=BdAdjustmentBillTypeModel",
            new Dictionary<string, object> { ["Page"] = 1, ["PageSize"] = 20, ["EntityName"] = "StkAdjustment", ["Direction"] = direction })).Result["items"].AsArray().Select(u => (string)u["number"]).ToList();
        Assert.Contains("KCTZCK", await Types("Decrease"));
        Assert.DoesNotContain("KCTZRK", await Types("Decrease"));
        Assert.Contains("KCTZRK", await Types("Increase"));
        var tranId = await LocalBillData.Open(app, key);
        Assert.True((await app.PostAsync("pdaModel/selectFieldData", new { key, tranId, fieldKey = "ScanHead.DestBillType", fieldValue = "KCTZCK" })).Ok);
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        await LocalBillData.ScanAndSubmit(app, key, tranId, b.Barcode(d.Material, 4, d.Loc));
        var line = d.Db.Queryable<StkAdjustmentEntry>().First(u => u.MaterialId == d.Material);
        // Under the decrease type, the scanned 4 is stored as -4.
        Assert.Equal(-4m, line.Qty);
        // the handheld saves a draft; its audit takes the stock away
        await StockData.Audit(app, "stkAdjustment", line.Id);
        // The 10 stocked in minus the 4 taken out leaves 6.
        Assert.Equal(6m, d.Stock(d.Material, d.Loc).Qty);
    }

    [Fact]
    public async Task TransferTaskBarcodesBecomeATransfer()
    {
        const string key = "StkTask_StkTransfer";
        var b = new LocalBillData(app);
        var d = b.D;
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 10, d.Loc));
        // This task is built by hand so its lines can have Area2/Loc2 as destination, unlike
        // AddTask's lines.
        var taskId = d.Add(new StkTask { BillNo = "RW" + d.Material, Date = DateTime.Today, DocumentStatus = DocumentStatus.Approved, Status = StkTaskStatus.Unexec,
            WarehouseId = d.Warehouse, SrcBillKey = "StkTransferNotice", SrcBillNo = "DB1", SrcBillType = "DBSQD" });
        d.Db.Insertable(new[] { (d.Material, 6m), (d.Material2, 3m) }.Select((u, i) => new StkTaskEntry { Id = taskId, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = i + 1,
            MaterialId = u.Item1, UnitId = d.Unit, OwnerId = d.Owner, SrcWhAreaId = d.Area, SrcWhLocId = d.Loc, DestWhAreaId = d.Area2, DestWhLocId = d.Loc2, Qty = u.Item2, RemainExecQty = u.Item2 }).ToList()).ExecuteCommand();
        var tranId = await LocalBillData.Open(app, key);
        var source = await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{taskId}");
        Assert.True(source.Ok, source.ToString());
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        // The scan head is given the same destination area and location as the task lines.
        foreach (var (field, value) in new[] { ("DestWhAreaId", $"{d.Area2}"), ("DestWhLocId", $"{d.Loc2}") })
            Assert.True((await app.PostAsync("pdaModel/selectFieldData", new { key, tranId, fieldKey = "ScanHead." + field, fieldValue = value })).Ok);
        var scan = await LocalBillData.Scan(app, key, tranId, b.Barcode(d.Material, 6, d.Loc));
        Assert.True(scan.Ok, scan.ToString());
        Assert.True((await LocalBillData.Scan(app, key, tranId, b.Barcode(d.Material2, 3, d.Loc))).Ok);
        // The first submit is refused with a message naming 备注 (note). Only after ScanHead.Note is
        // set does the second submit succeed.
        Assert.Contains("备注", (await LocalBillData.Submit(app, key, tranId)).Message);
        await app.PostAsync("pdaModel/selectFieldData", new { key, tranId, fieldKey = "ScanHead.Note", fieldValue = "移库" });
        var submit = await LocalBillData.Submit(app, key, tranId);
        Assert.True(submit.Ok, submit.ToString());
        var lines = d.Db.Queryable<StkTransferEntry>().Where(u => u.MaterialId == d.Material || u.MaterialId == d.Material2).ToList();
        // Both transfer lines land at Loc2, the destination on the task and the scan head.
        Assert.Equal([(d.Material, 6m, d.Loc2), (d.Material2, 3m, d.Loc2)], lines.OrderBy(u => u.MaterialId == d.Material2).Select(u => (u.MaterialId, u.Qty, u.DestWhLocId)));
    }

    [Fact]
    public async Task BarcodesWithoutSourceBecomeAnInStockOfTheChosenType()
    {
        const string key = "_StkInStock";
        var b = new LocalBillData(app);
        var d = b.D;
        var tranId = await LocalBillData.Open(app, key);
        Assert.True((await app.PostAsync("pdaModel/selectFieldData", new { key, tranId, fieldKey = "ScanHead.DestBillType", fieldValue = "QTRK" })).Ok);
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        await LocalBillData.ScanAndSubmit(app, key, tranId, b.Barcode(d.Material, 4), b.Barcode(d.Material2, 1));
        var lines = d.Db.Queryable<StkInStockEntry>().Where(u => u.MaterialId == d.Material || u.MaterialId == d.Material2).ToList();
        Assert.Equal([(d.Material, 4m, d.Loc), (d.Material2, 1m, d.Loc)], lines.OrderBy(u => u.MaterialId == d.Material2).Select(u => (u.MaterialId, u.Qty, u.DestWhLocId)));
    }

    [Fact]
    public async Task BarcodesWithoutSourceBecomeATransferOfTheChosenType()
    {
        const string key = "_StkTransfer";
        var b = new LocalBillData(app);
        var d = b.D;
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 10, d.Loc));
        var tranId = await LocalBillData.Open(app, key);
        // For a transfer without a source, the type code and its name are both set, along with the
        // destination area and location.
        foreach (var (field, value) in new[] { ("DestBillType", "DBD"), ("DestBillTypeName", "DBD"), ("DestWhAreaId", $"{d.Area2}"), ("DestWhLocId", $"{d.Loc2}") })
            Assert.True((await app.PostAsync("pdaModel/selectFieldData", new { key, tranId, fieldKey = "ScanHead." + field, fieldValue = value })).Ok);
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        await LocalBillData.ScanAndSubmit(app, key, tranId, b.Barcode(d.Material, 6, d.Loc), b.Barcode(d.Material2, 3, d.Loc));
        var lines = d.Db.Queryable<StkTransferEntry>().Where(u => u.MaterialId == d.Material || u.MaterialId == d.Material2).ToList();
        // The source location comes from the barcodes and Stock selection (d.Loc), and the
        // destination from the scan head (Loc2).
        Assert.Equal([(d.Material, 6m, d.Loc, d.Loc2), (d.Material2, 3m, d.Loc, d.Loc2)], lines.OrderBy(u => u.MaterialId == d.Material2).Select(u => (u.MaterialId, u.Qty, u.SrcWhLocId, u.DestWhLocId)));
    }

    [Fact]
    public async Task ANoticeMadeFromANoticeKeepsThePickedPlace()
    {
        const string key = "StkInNotice_StkInNotice";
        var b = new LocalBillData(app);
        var d = b.D;
        var noticeId = await b.Notice(app, "stkInNotice", "QTRKD", 6, 2);
        var tranId = await LocalBillData.Open(app, key);
        Assert.True((await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{noticeId}")).Ok);
        // Area2/Loc2 differ from the place used by the other notice tests, and the new notice
        // lines must carry this picked place.
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area2}_{d.Loc2}")).Ok);
        // Two labels of 3 and two of 1 merge into one line per notice line: 3 + 3 = 6 and 1 + 1 =
        // 2.
        await LocalBillData.ScanAndSubmit(app, key, tranId, b.Barcode(d.Material, 3), b.Barcode(d.Material, 3), b.Barcode(d.Material2, 1), b.Barcode(d.Material2, 1));
        var lines = d.Db.Queryable<StkInNoticeEntry>().Where(u => u.SrcBillId == noticeId).ToList();
        // Lines are ordered by SrcBillEntrySeq, the notice line each one came from.
        Assert.Equal([(d.Material, 6m, d.Area2, d.Loc2), (d.Material2, 2m, d.Area2, d.Loc2)], lines.OrderBy(u => u.SrcBillEntrySeq).Select(u => (u.MaterialId, u.Qty, u.WhAreaId, u.WhLocId)));
    }

    [Fact]
    public async Task LabelsAreMadeFromAPickedNoticeLine()
    {
        const string key = "PdaLocalBillBarStkInNotice";
        var b = new LocalBillData(app);
        var d = b.D;
        var noticeId = await b.Notice(app, "stkInNotice", "QTRKD", 6, 2);
        var line = d.Db.Queryable<StkInNoticeEntry>().First(u => u.Id == noticeId && u.MaterialId == d.Material2);
        // A code rule for BdBarcode, numbered by the notice id so each run gets its own rule.
        var rule = d.Add(new SysCodeRule { Number = "BC" + noticeId, Name = "标签", EntityName = "BdBarcode" });
        // Two elements, a constant and a serial, both given the value "BC"+noticeId and length 4.
        d.Db.Insertable(new[] { ElementType.Const, ElementType.Serial }.Select((t, i) => new SysCodeRuleEntry { Id = rule, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = i + 1,
            ElementType = t, ElementValue = "BC" + noticeId, Length = 4 }).ToList()).ExecuteCommand();
        // The label screen is created directly, and its initial view must already offer source
        // rows.
        var created = await app.PostAsync("pdaModel/create?key=" + key);
        Assert.NotEmpty(created.Result["show"]["sources"].AsArray());
        var tranId = (long)created.Result["tranId"];
        Task<Envelope> Field(string fieldKey, string fieldValue) => app.PostAsync("pdaModel/selectFieldData", new { key, tranId, fieldKey, fieldValue });
        // Filtering the sources by the notice's bill number yields rows whose id is
        // "noticeId__entryId", one per notice line.
        var rows = (await Field("sources.billNo", d.Db.Queryable<StkInNotice>().First(u => u.Id == noticeId).BillNo)).Result["sources"].AsArray();
        Assert.Contains($"{noticeId}__{line.EntryId}", rows.Select(r => (string)r["id"]));
        // The second material's line is picked, then the rule ("codeRuleId_" + id), a quantity of
        // 1 per label and a count of 2 labels.
        await Field("build", $"{noticeId}__{line.EntryId}");
        await Field("build.barcode", $"codeRuleId_{rule}");
        await Field("build.qty", "1");
        await Field("buildCount", "2");
        var built = await app.PostAsync("pdaModel/submit", new { key, tranId, submitKey = "build" });
        Assert.True(built.Ok, built.ToString());
        // Two labels of 1 each give two barcodes on the line and raise its MadeQty to 1 × 2 = 2.
        Assert.Equal((2, 2m), (d.Db.Queryable<BdBarcode>().Count(u => u.SrcBillEntryId == line.EntryId && u.MaterialId == d.Material2), d.Db.Queryable<StkInNoticeEntry>().First(u => u.EntryId == line.EntryId).MadeQty));
    }
}
