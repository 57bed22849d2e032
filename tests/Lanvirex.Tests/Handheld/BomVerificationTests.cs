/*
 * Runs the handheld BOM verification bill through the api/pda routes. Materials, a work order, its
 * BOM verification and barcodes are written straight into the store. A transaction then picks the
 * work order as source, scans barcodes against the BOM line and submits. The first test covers
 * refusals along the way, and the second checks the quantity kept for a single barcode.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>BOM verification on the handheld (a bill model, api/pda): a work order's BOM lines are checked off by scanned barcodes.</summary>
public class BomVerificationTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task ScannedPartsCheckOffTheWorkOrdersBomLines()
    {
        var pda = new PdaModelClient(app, "BOMVerification");
        var product = pda.Insert(new BdMaterial { Number = PdaModelClient.Code("P"), Name = "成品" });
        var part = pda.Insert(new BdMaterial { Number = PdaModelClient.Code("C"), Name = "螺丝" });
        var mi = pda.Insert(new PrdMi { BillNo = PdaModelClient.Code("MI"), MaterialId = product.Id, Date = DateTime.Today });
        var bv = pda.Insert(new PrdBomVerification { PrdMiId = mi.Id, BillNo = PdaModelClient.Code("BV") });
        // The entry shares the verification's Id, which ties it to that bill, and EntryId gives
        // the line its own key. The line needs 5.
        pda.Insert(new PrdBomVerificationEntry { Id = bv.Id, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 1, MaterialId = part.Id, Qty = 5 });
        BarBarcode Barcode(decimal qty) => pda.Insert(new BarBarcode { Barcode = PdaModelClient.Code("B"), MaterialId = $"{part.Id}", MaterialNumber = part.Number, Qty = qty });
        // The first two quantities, 3 and 2, make exactly the 5 the line needs, and the third
        // would exceed it.
        var (b1, b2, b3) = (Barcode(3), Barcode(2), Barcode(1));

        var created = await app.PostAsync("pda/create?key=BOMVerification");
        var tranId = (long)created.Result["tranId"];
        Task<Envelope> Scan(string code) => app.PostAsync("pda/scanBarcode", new { tranId, barcode = code });
        // A source number that matches no work order is refused.
        Assert.False((await app.PostAsync("pda/selectLookupData", new { tranId, key = "BOMVerification", lookupKey = "SourceInfo", valueKey = "NO-MI", lookupDataKey = "SourceInfo" })).Ok);
        var picked = await app.PostAsync("pda/selectLookupData", new { tranId, key = "BOMVerification", lookupKey = "SourceInfo", valueKey = mi.BillNo, lookupDataKey = "SourceInfo" });
        Assert.True(picked.Ok, picked.ToString());
        await Scan(b1.Barcode);
        // Scanning the same barcode again is refused with Pda1015.
        Assert.Contains("Pda1015", (await Scan(b1.Barcode)).Message);
        await Scan(b2.Barcode);
        // 3 + 2 already make 5, so another 1 would give 6 and is refused as over the quantity.
        Assert.Contains("不能超过通知数量", (await Scan(b3.Barcode)).Message);

        var submit = await app.PostAsync("pda/submit", new { tranId, key = "BOMVerification" });
        Assert.True(submit.Ok, submit.ToString());
        var entry = pda.Db.Queryable<PrdBomVerificationEntry>().First(r => r.Id == bv.Id);
        // The accepted 3 and 2 bring the verified quantity to the required 5, so the line is
        // marked verified.
        Assert.Equal((5m, true), (entry.ValidateQty, entry.IsVerified));
        // Only the two accepted barcodes leave records.
        Assert.Equal(2, pda.Db.Queryable<PrdBomVerificationBarcodeRecord>().Count(r => r.PrdMiId == mi.Id));
    }

    [Fact]
    public async Task EachBarcodeIsRecordedWithItsOwnQuantity()
    {
        var pda = new PdaModelClient(app, "BOMVerification");
        var part = pda.Insert(new BdMaterial { Number = PdaModelClient.Code("C"), Name = "螺丝" });
        var mi = pda.Insert(new PrdMi { BillNo = PdaModelClient.Code("MI"), MaterialId = part.Id, Date = DateTime.Today });
        var bv = pda.Insert(new PrdBomVerification { PrdMiId = mi.Id, BillNo = PdaModelClient.Code("BV") });
        pda.Insert(new PrdBomVerificationEntry { Id = bv.Id, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 1, MaterialId = part.Id, Qty = 5 });
        var b = pda.Insert(new BarBarcode { Barcode = PdaModelClient.Code("B"), MaterialId = $"{part.Id}", MaterialNumber = part.Number, Qty = 2 });

        var tranId = (long)(await app.PostAsync("pda/create?key=BOMVerification")).Result["tranId"];
        await app.PostAsync("pda/selectLookupData", new { tranId, key = "BOMVerification", lookupKey = "SourceInfo", valueKey = mi.BillNo, lookupDataKey = "SourceInfo" });
        await app.PostAsync("pda/scanBarcode", new { tranId, barcode = b.Barcode });

        Assert.True((await app.PostAsync("pda/submit", new { tranId, key = "BOMVerification" })).Ok);
        // The record holds the barcode's 2, not the line's required 5.
        Assert.Equal(2m, pda.Db.Queryable<PrdBomVerificationBarcodeRecord>().First(r => r.BarcodeId == b.Id).Qty);
    }
}
