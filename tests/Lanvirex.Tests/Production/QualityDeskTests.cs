/*
 * Holds two product barcodes on an approved inspection of operation 10, then releases or repairs
 * them through the quality desks. Held writes the barcodes, a defect reason, the inspection and
 * one barcode entry per code straight to the database, using the handling the test passes in. Each
 * test then scans a code to get its barcode and inspection ids and submits a result. Finally it
 * checks the entry's repair result, the rows the desk wrote, and that scanning again no longer
 * finds a waiting inspection.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Production;

/// <summary>The repair and batch-release desks: scan a barcode held by an audited inspection, then release or repair it.</summary>
public class QualityDeskTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>Two barcodes on one audited inspection of the order's operation 10, handled as given.</summary>
    private async Task<(ProdData d, long mi, long inspect, string[] codes)> Held(QmInspectHandle handle)
    {
        var d = new ProdData(app);
        var (mi, e10, _) = await d.AuditedMi(app, 10);
        var codes = new[] { "QB1" + d.Key, "QB2" + d.Key };
        // Both barcodes start in the defective status. Batch release later moves them to
        // completed.
        var ids = codes.Select(c => d.Add(new BdBarcode { Barcode = c, MaterialId = d.Product, UnitId = d.Unit, Qty = 1, Status = BdBarcodeStatus.不良 })).ToList();
        var reason = d.Add(new QmDefectReason { Number = "DR" + d.Key, Name = "划伤" });
        // An approved inspection whose source is the audited order and its operation 10 line, so
        // the desks can trace the barcodes back to the order.
        var inspect = d.Add(new QmInspect
        {
            BillNo = "QI" + d.Key, DocumentStatus = DocumentStatus.Approved, InspectHandle = handle, MaterialId = d.Product, UnitId = d.Unit,
            OperNo = 10, OperId = d.Oper10, SrcBillNo = "MI", SrcBillId = mi, SrcBillEntryId = e10, InspectTime = DateTime.Now,
        });
        // Adds one entry per barcode, with Seq counting from 1, quantity 1 and the defect reason,
        // linking each barcode to the inspection.
        d.Db.Insertable(ids.Select((b, i) => new QmInspectBarcodeEntry { EntryId = ProdData.NewId(), Id = inspect, Seq = i + 1, BarcodeId = b, InspectQty = 1, DefectReasonId = reason }).ToList()).ExecuteCommand();
        return (d, mi, inspect, codes);
    }

    [Fact]
    public async Task BatchReleaseFinishesTheBarcodesOfARepairInspection()
    {
        var (d, _, inspect, codes) = await Held(QmInspectHandle.Repair);
        var scanned = new List<object>();
        foreach (var code in codes)
        {
            var scan = await app.GetAsync("qmBarcodeBatchReleaseDesk/scanCode", new { scanCode = code });
            Assert.True(scan.Ok, scan.ToString());
            Assert.Equal(inspect, scan.Result["inspectBillId"].GetValue<long>());
            // The barcode id from the scan and the inspection id make up one submit row.
            scanned.Add(new { barcodeId = scan.Result["barcodeId"].GetValue<long>(), inspectBillId = inspect });
        }
        Assert.Contains("不存在", (await app.GetAsync("qmBarcodeBatchReleaseDesk/scanCode", new { scanCode = "NOPE" })).Message);
        // An empty list is refused before anything is written.
        Assert.Equal("没有条码明细数据", (await app.PostAsync("qmBarcodeBatchReleaseDesk/submit", new { barcodeInfoList = Array.Empty<object>() })).Message);

        var r = await app.PostAsync("qmBarcodeBatchReleaseDesk/submit", new { barcodeInfoList = scanned });
        Assert.True(r.Ok, r.ToString());
        // Release sets every entry of the inspection to the qualified result and every barcode to
        // completed.
        Assert.All(d.Db.Queryable<QmInspectBarcodeEntry>().Where(u => u.Id == inspect).ToList(), u => Assert.Equal(QmBarcodeRepairResult.合格, u.RepairResult));
        Assert.All(codes, c => Assert.Equal(BdBarcodeStatus.已完成, d.Db.Queryable<BdBarcode>().First(u => u.Barcode == c).Status));
        // a released barcode is no longer waiting
        Assert.Contains("未找到对应的检验单", (await app.GetAsync("qmBarcodeBatchReleaseDesk/scanCode", new { scanCode = codes[0] })).Message);
    }

    [Fact]
    public async Task RepairDeskRecordsTheResultOfAScrapInspection()
    {
        var (d, _, inspect, codes) = await Held(QmInspectHandle.Scrap);
        // While no repair inspection item exists for the product, the scan fails with a message
        // about inspection items.
        Assert.Contains("检验项目", (await app.GetAsync("qmBarcodeRepairDesk/scanCode", new { scanCode = codes[0] })).Message);
        // With business type Repair and the product as its material, this item and its one child
        // line are what the next scan returns.
        var item = d.Add(new QmInspectItem { Number = "IT" + d.Key, Name = "外观", BusinessType = QmInspectBusinessType.Repair, MaterialId = d.Product });
        var itemEntry = ProdData.NewId();
        d.Db.Insertable(new QmInspectItemEntry { EntryId = itemEntry, Id = item, Seq = 1, InspectChildItem = "划痕" }).ExecuteCommand();

        var scan = await app.GetAsync("qmBarcodeRepairDesk/scanCode", new { scanCode = codes[0] });
        Assert.True(scan.Ok, scan.ToString());
        Assert.Equal("划痕", (string)scan.Result["inspectItemInfo"]["inspectChildItemInfos"][0]["inspectChildItem"]);
        // No repair has been recorded yet, so the repair count starts at 0.
        Assert.Equal(0, scan.Result["repairTimes"].GetValue<int>());

        var barcodeId = scan.Result["barcodeId"].GetValue<long>();
        // The submit names the barcode, the inspection, the result, the item line chosen and the
        // employee doing the repair.
        var r = await app.PostAsync("qmBarcodeRepairDesk/submit", new { barcodeId, inspectBillId = inspect, repairResult = QmBarcodeRepairResult.Approve, inspectItemEntryId = itemEntry, repairEmpId = d.Employee });
        Assert.True(r.Ok, r.ToString());
        Assert.Equal(QmBarcodeRepairResult.Approve, d.Db.Queryable<QmInspectBarcodeEntry>().First(u => u.Id == inspect && u.BarcodeId == barcodeId).RepairResult);
        // The submit also creates a repair bill for the barcode, already in the approved state.
        Assert.Equal(DocumentStatus.Approved, d.Db.Queryable<QmBarcodeRepair>().First(u => u.BarcodeId == barcodeId).DocumentStatus);
        // Once a result is recorded, scanning the same code finds no waiting inspection.
        Assert.Contains("未找到对应的检验单", (await app.GetAsync("qmBarcodeRepairDesk/scanCode", new { scanCode = codes[0] })).Message);
    }
}
