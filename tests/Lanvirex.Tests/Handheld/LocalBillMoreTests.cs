/*
 * Runs each handheld local-bill link end to end through pdaModel, using the setup of
 * LocalBillData. A test builds and audits a source bill, opens a session with a key naming the
 * source entity, the target entity and, for some, a bill type. It picks the source with SourceInfo
 * and the stock place with Stock as "area_loc", scans barcodes and submits. It then reads the
 * created lines back by their source id and compares materials and quantities with the source. The
 * direct transfer has no source and its key starts with an underscore; BillType and
 * OpenDirectTransfer add the bill types and head fields these cases need.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Tests.Stock;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Handheld local bills of the other links: receipt to put-away, transfer notice to transfer, task to out-stock, notice to notice,
/// direct transfer, adjustment from a request, supplement out-stock from a notice.</summary>
public class LocalBillMoreTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task ReceiptBarcodesArePutAway()
    {
        const string key = "StkReceive_StkInStock";
        var b = new LocalBillData(app);
        var d = b.D;
        var receiptId = await b.Notice(app, "stkReceive", "SHD", 10, 5);
        var tranId = await LocalBillData.Open(app, key);
        Assert.True((await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{receiptId}")).Ok);
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        // checked labels last used by the receipt lines
        var entries = d.Db.Queryable<StkReceiveEntry>().Where(u => u.Id == receiptId).OrderBy(u => u.Seq).ToList();
        // One barcode per receipt line, carrying that line's quantity and no location, so the
        // scanned totals equal the receipt.
        var codes = entries.Select(e => b.Barcode(e.MaterialId, e.Qty)).ToList();
        foreach (var (code, e) in codes.Zip(entries))
            d.Db.Updateable<BdBarcode>().SetColumns(u => new BdBarcode { Status = BdBarcodeStatus.Checked, LastExecBillKey = "StkReceive", LastExecBillId = receiptId, LastExecBillEntryId = e.EntryId })
                .Where(u => u.Barcode == code).ExecuteCommand();
        foreach (var code in codes)
        {
            var scan = await LocalBillData.Scan(app, key, tranId, code);
            Assert.True(scan.Ok, scan.ToString());
        }
        var submit = await LocalBillData.Submit(app, key, tranId);
        Assert.True(submit.Ok, submit.ToString());
        var lines = d.Db.Queryable<StkInStockEntry>().Where(u => u.SrcBillId == receiptId).ToList();
        // The receipt quantities 10 and 5 come through unchanged, in seq order.
        Assert.Equal([(d.Material, 10m), (d.Material2, 5m)], lines.OrderBy(u => u.Seq).Select(u => (u.MaterialId, u.Qty)));
    }

    [Fact]
    public async Task TransferNoticeBarcodesBecomeATransfer()
    {
        const string key = "StkTransferNotice_StkTransfer";
        var b = new LocalBillData(app);
        var d = b.D;
        // Ten of each material is stocked at D.Loc, enough for the notice's 6 and 3 taken from
        // there.
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 10, d.Loc));
        var noticeId = await StockData.AddBill(app, "stkTransferNotice", new
        {
            billType = "DBTZ", date = DateTime.Today, warehouseId = d.Warehouse, destWarehouseId = d.Warehouse,
            entries = new[] { (d.Material, 6m), (d.Material2, 3m) }.Select((u, i) => new { seq = i + 1, materialId = u.Item1, qty = u.Item2, unitId = d.Unit, ownerId = d.Owner,
                srcWhAreaId = d.Area, srcWhLocId = d.Loc, destWhAreaId = d.Area2, destWhLocId = d.Loc2 }),
        });
        await StockData.Audit(app, "stkTransferNotice", noticeId);
        var tranId = await LocalBillData.Open(app, key);
        var source = await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{noticeId}");
        Assert.True(source.Ok, source.ToString());
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        // A scan made before any destination field is chosen must answer with this text rather
        // than succeed; its barcode is left aside and new ones are made below.
        Assert.Contains("调入库区", (await LocalBillData.Scan(app, key, tranId, b.Barcode(d.Material, 6, d.Loc))).Message);
        // The head fields are set one at a time under the ScanHead. prefix: destination area
        // Area2, destination location Loc2, and a note.
        foreach (var (field, value) in new[] { ("DestWhAreaId", $"{d.Area2}"), ("DestWhLocId", $"{d.Loc2}"), ("Note", "移库") })
            Assert.True((await app.PostAsync("pdaModel/selectFieldData", new { key, tranId, fieldKey = "ScanHead." + field, fieldValue = value })).Ok);
        foreach (var (material, qty) in new[] { (d.Material, 6m), (d.Material2, 3m) })
        {
            var scan = await LocalBillData.Scan(app, key, tranId, b.Barcode(material, qty, d.Loc));
            Assert.True(scan.Ok, scan.ToString());
        }
        var submit = await LocalBillData.Submit(app, key, tranId);
        Assert.True(submit.Ok, submit.ToString());
        var lines = d.Db.Queryable<StkTransferEntry>().Where(u => u.SrcBillId == noticeId).ToList();
        // Each transfer line keeps its notice quantity and takes the destination location Loc2
        // chosen on the head.
        Assert.Equal([(d.Material, 6m, d.Loc2), (d.Material2, 3m, d.Loc2)], lines.OrderBy(u => u.SrcBillEntrySeq).Select(u => (u.MaterialId, u.Qty, u.DestWhLocId)));
    }

    [Fact]
    public async Task OutTaskBarcodesBecomeAnOutStock()
    {
        const string key = "StkTask_StkOutStock";
        var b = new LocalBillData(app);
        var d = b.D;
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 10, d.Loc));
        // a picking task of an out-notice
        var noticeId = await b.Notice(app, "stkOutNotice", "QTCKD", 4, 2);
        var notice = d.Db.Queryable<StkOutNoticeEntry>().Where(u => u.Id == noticeId).OrderBy(u => u.Seq).ToList();
        // The task is written straight to the database as approved and not yet executed, pointing
        // back to the notice. Each task line copies a notice line, with RemainExecQty equal to
        // Qty.
        var taskId = d.Add(new StkTask { BillNo = "CK" + d.Material, Date = DateTime.Today, DocumentStatus = DocumentStatus.Approved, Status = StkTaskStatus.Unexec,
            WarehouseId = d.Warehouse, SrcBillKey = "StkOutNotice", SrcBillId = noticeId, SrcBillNo = "CK1", SrcBillType = "QTCKD" });
        d.Db.Insertable(notice.Select(u => new StkTaskEntry { Id = taskId, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = u.Seq, SrcBillEntryId = u.EntryId, SrcBillEntrySeq = u.Seq,
            MaterialId = u.MaterialId, UnitId = d.Unit, OwnerId = d.Owner, SrcWhAreaId = d.Area, SrcWhLocId = d.Loc, DestWhAreaId = d.Area, DestWhLocId = d.Loc, Qty = u.Qty, RemainExecQty = u.Qty }).ToList()).ExecuteCommand();
        var tranId = await LocalBillData.Open(app, key);
        // Submitting before any source is picked is refused with Pda1022.
        Assert.Contains("Pda1022", (await LocalBillData.Submit(app, key, tranId)).Message);
        var source = await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{taskId}");
        Assert.True(source.Ok, source.ToString());
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        foreach (var (material, qty) in new[] { (d.Material, 4m), (d.Material2, 2m) })
        {
            var scan = await LocalBillData.Scan(app, key, tranId, b.Barcode(material, qty, d.Loc));
            Assert.True(scan.Ok, scan.ToString());
        }
        var submit = await LocalBillData.Submit(app, key, tranId);
        Assert.True(submit.Ok, submit.ToString());
        var lines = d.Db.Queryable<StkOutStockEntry>().Where(u => u.SrcTaskId == taskId).ToList();
        // Ordering by a bool puts false first, so the D.Material line comes before the D.Material2
        // line.
        Assert.Equal([(d.Material, 4m), (d.Material2, 2m)], lines.OrderBy(u => u.MaterialId == d.Material2).Select(u => (u.MaterialId, u.Qty)));
    }

    [Fact]
    public async Task NoticeBarcodesBecomeANewNotice()
    {
        const string key = "StkInNotice_StkInNotice";
        var b = new LocalBillData(app);
        var d = b.D;
        var noticeId = await b.Notice(app, "stkInNotice", "QTRKD", 10, 5);
        var tranId = await LocalBillData.Open(app, key);
        Assert.True((await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{noticeId}")).Ok);
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        // The barcodes have no location, and the first one takes 7 of the 10 on the notice, so the
        // new notice lines carry 7 and 5.
        foreach (var (material, qty) in new[] { (d.Material, 7m), (d.Material2, 5m) })
        {
            var scan = await LocalBillData.Scan(app, key, tranId, b.Barcode(material, qty));
            Assert.True(scan.Ok, scan.ToString());
        }
        var submit = await LocalBillData.Submit(app, key, tranId);
        Assert.True(submit.Ok, submit.ToString());
        var lines = d.Db.Queryable<StkInNoticeEntry>().Where(u => u.SrcBillId == noticeId).ToList();
        Assert.Equal([(d.Material, 7m), (d.Material2, 5m)], lines.OrderBy(u => u.SrcBillEntrySeq).Select(u => (u.MaterialId, u.Qty)));
    }

    /// <summary>A bill type of the entity (turning into nextNumber of next, when given).</summary>
    private static void BillType(StockData d, string entity, string number, string next = null, string nextNumber = null)
    {
        // Returns at once when the type exists, so a link is only added together with a new type;
        // LocalBillData, by contrast, adds a missing link to an existing type.
        if (d.Db.Queryable<StkBillType>().Any(u => u.EntityName == entity && u.Number == number)) return;
        var id = d.Add(new StkBillType { EntityName = entity, Number = number, Name = number });
        if (next != null)
            d.Db.Insertable(new StkBillTypeNextEntry { Id = id, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 1, NextEntityName = next, NextBillTypeNumber = nextNumber }).ExecuteCommand();
    }

    /// <summary>A direct transfer (ZJDBD) opened on the handheld, going to Area2/Loc2.</summary>
    private async Task<long> OpenDirectTransfer(StockData d, string key)
    {
        // ZJDBD gets no next-bill link. The session is opened without a source, and the
        // destination area and location are set on its head.
        BillType(d, "StkTransfer", "ZJDBD");
        var tranId = await LocalBillData.Open(app, key);
        foreach (var (field, value) in new[] { ("DestWhAreaId", $"{d.Area2}"), ("DestWhLocId", $"{d.Loc2}") })
            Assert.True((await app.PostAsync("pdaModel/selectFieldData", new { key, tranId, fieldKey = "ScanHead." + field, fieldValue = value })).Ok);
        return tranId;
    }

    [Fact]
    public async Task ADirectTransferMovesItsBarcodes()
    {
        const string key = "_StkTransfer_ZJDBD";
        var b = new LocalBillData(app);
        var d = b.D;
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 10, d.Loc));
        var tranId = await OpenDirectTransfer(d, key);
        // Two barcodes of D.Material (5 and 3) and one of D.Material2 (4), all at D.Loc, fit
        // within the 10 of each stocked.
        string[] codes = [b.Barcode(d.Material, 5, d.Loc), b.Barcode(d.Material, 3, d.Loc), b.Barcode(d.Material2, 4, d.Loc)];
        await LocalBillData.ScanAndSubmit(app, key, tranId, codes);
        // The transfer is found through one of its D.Material lines, whose Id is the header id,
        // and audited; only then are the barcodes checked for Loc2.
        await StockData.Audit(app, "stkTransfer", d.Db.Queryable<StkTransferEntry>().First(u => u.MaterialId == d.Material).Id);
        Assert.All(codes, code => Assert.Equal(d.Loc2, d.Db.Queryable<BdBarcode>().First(u => u.Barcode == code).WhLocId));
    }

    [Fact]
    public async Task ADirectTransferTakesABarcodeWithAnAreaButNoLocation()
    {
        const string key = "_StkTransfer_ZJDBD";
        var b = new LocalBillData(app);
        var d = b.D;
        var tranId = await OpenDirectTransfer(d, key);
        var code = b.Barcode(d.Material, 5);
        // The barcode gets a warehouse and D.Area but keeps a null location.
        d.Db.Updateable<BdBarcode>().SetColumns(u => new BdBarcode { WarehouseId = d.Warehouse, WhAreaId = d.Area }).Where(u => u.Barcode == code).ExecuteCommand();
        var scan = await LocalBillData.Scan(app, key, tranId, code);
        Assert.True(scan.Ok, scan.ToString());
        // srcWhAreaLoc is the area's text followed by empty brackets, since there is no location.
        Assert.Equal("收货区[]", (string)scan.Result["destData"]["head"]["srcWhAreaLoc"]);
    }

    [Fact]
    public async Task AnAdjustmentFromARequestTakesItsLines()
    {
        const string key = "StkAdjustment_StkAdjustment";
        var b = new LocalBillData(app);
        var d = b.D;
        // Links the request type KCTZSQ to an adjustment of type KCTZCK.
        BillType(d, "StkAdjustment", "KCTZSQ", "StkAdjustment", "KCTZCK");
        var requestId = await b.Notice(app, "stkAdjustment", "KCTZSQ", 3, 2);
        var tranId = await LocalBillData.Open(app, key);
        var source = await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{requestId}");
        // The text after the first ']' of each detail title is compared, one per request line in
        // seq order.
        Assert.Equal(["螺丝", "螺母"], source.Result["destData"]["details"].AsArray().Select(u => ((string)u["title"]).Split(']')[1]));
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        await LocalBillData.ScanAndSubmit(app, key, tranId, b.Barcode(d.Material, 3, d.Loc), b.Barcode(d.Material2, 2, d.Loc));
        var request = d.Db.Queryable<StkAdjustmentEntry>().Where(u => u.Id == requestId).OrderBy(u => u.Seq).ToList();
        var lines = d.Db.Queryable<StkAdjustmentEntry>().Where(u => u.SrcBillId == requestId).ToList();
        // Each new line points back to its request line through SrcBillEntryId; EntryId is cast to
        // long? so that both tuple sequences have the same element type.
        Assert.Equal(request.Select(u => ((long?)u.EntryId, u.Qty)), lines.OrderBy(u => u.SrcBillEntrySeq).Select(u => (u.SrcBillEntryId, u.Qty)));
        var outType = d.Db.Queryable<StkBillType>().First(u => u.EntityName == "StkAdjustment" && u.Number == "KCTZCK");
        // The KCTZCK type is saved with the setting {"Direction":0} before the new adjustment is
        // audited.
        Assert.True((await app.PostAsync("stkBillTypeExt/save", new { id = outType.Id, settingJson = "{\"Direction\":0}" })).Ok);
        await StockData.Audit(app, "stkAdjustment", lines[0].Id);
        // After the audit, each request line's ExecQty equals its Qty, 3 and 2.
        Assert.Equal(request.Select(u => u.Qty), d.Db.Queryable<StkAdjustmentEntry>().Where(u => u.Id == requestId).OrderBy(u => u.Seq).Select(u => u.ExecQty).ToList());
    }

    [Fact]
    public async Task AnAdjustmentRequestWhoseNextBillTypeIsMissingIsRefused()
    {
        const string key = "StkAdjustment_StkAdjustment";
        var b = new LocalBillData(app);
        // KCTZNONE is named as the next type but is never created.
        BillType(b.D, "StkAdjustment", "KCTZSQX", "StkAdjustment", "KCTZNONE");
        var requestId = await b.Notice(app, "stkAdjustment", "KCTZSQX", 3, 2);
        var tranId = await LocalBillData.Open(app, key);
        // Picking the request as the source fails with a message naming KCTZNONE.
        Assert.Contains("单据类型[KCTZNONE]不存在", (await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{requestId}")).Message);
    }

    [Fact]
    public async Task ASupplementOutStockKeepsTheLinesOfTheNoticePicked()
    {
        const string key = "StkOutNotice_StkOutStock_SCLLBLD";
        var b = new LocalBillData(app);
        var d = b.D;
        // Both types are added without a next-bill link; the key itself names SCLLBLD as the
        // out-stock type.
        BillType(d, "StkOutNotice", "SCYLQD");
        BillType(d, "StkOutStock", "SCLLBLD");
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 10, d.Loc));
        var noticeId = await b.Notice(app, "stkOutNotice", "SCYLQD", 3, 2);
        var tranId = await LocalBillData.Open(app, key);
        // Both notice lines are offered as details.
        Assert.Equal(2, (await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{noticeId}")).Result["destData"]["details"].AsArray().Count);
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        await LocalBillData.ScanAndSubmit(app, key, tranId, b.Barcode(d.Material, 3, d.Loc), b.Barcode(d.Material2, 2, d.Loc));
        var notice = d.Db.Queryable<StkOutNoticeEntry>().Where(u => u.Id == noticeId).OrderBy(u => u.Seq).ToList();
        var lines = d.Db.Queryable<StkOutStockEntry>().Where(u => u.SrcBillId == noticeId).ToList();
        // Each out-stock line points to its notice line and carries the same quantity, 3 and 2.
        Assert.Equal(notice.Select(u => ((long?)u.EntryId, u.Qty)), lines.OrderBy(u => u.SrcBillEntrySeq).Select(u => (u.SrcBillEntryId, u.Qty)));
    }
}
