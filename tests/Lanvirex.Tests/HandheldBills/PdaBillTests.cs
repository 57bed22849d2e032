/*
 * Runs handheld bills through the pda endpoints against K3Cloud rows written by PdaData. A test
 * opens a model, which also picks organisation 1, chooses or scans a source bill, scans a stock
 * and barcodes, then submits and checks the stored barcode. The quantity checks rely on purchase
 * order 1001 in PdaData, which asks for 100 of material 5001 and 50 of 5002 with 10 already
 * joined. Scan, field change and delete each return the bill view, which PdaData.Details reduces
 * to a quantity per detail title.
 */
using Xunit;

namespace Lanvirex.Tests.HandheldBills;

/// <summary>Handheld bills on the K3Cloud stand-in: source bill, scanned barcodes, submit to the ERP.</summary>
public class PdaBillTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task PurchaseOrderBarcodesBecomeAnInStockBill()
    {
        // Each test builds its own PdaData, which writes a fresh folder of form rows before any
        // bill is opened.
        var d = new PdaData(app);
        var b1 = d.Barcode("5001", 30, "1001");
        var b2 = d.Barcode("5002", 20, "1001");
        // Open has already selected organisation 1, which is the receiving organisation of
        // purchase order 1001.
        var tranId = await PdaData.Open(app, PdaData.PoInStock);
        var source = await PdaData.Select(app, PdaData.PoInStock, tranId, "SourceInfo", "1001", "SourceInfo");
        Assert.True(source.Ok, source.ToString());
        // Scanning the stock number CK02 is accepted as a scan, and the stored barcode later shows
        // it as its stock.
        Assert.True((await PdaData.Scan(app, tranId, "CK02")).Ok);
        await PdaData.Scan(app, tranId, b1);
        var show = await PdaData.Scan(app, tranId, b2);
        // Material 5002 has 50 - 10 = 40 still open on the order, so the 20 scanned fit.
        Assert.Equal(new Dictionary<string, decimal> { ["[WL001]螺丝"] = 30, ["[WL002]螺母"] = 20 }, PdaData.Details(show));

        var submit = await app.PostAsync("pda/submit", new { tranId, key = PdaData.PoInStock });
        Assert.True(submit.Ok, submit.ToString());
        Assert.StartsWith("STK_InStock", (string)submit.Result["billNo"]);
        var barcode = d.Find(b1);
        Assert.True(barcode.IsInStock);
        Assert.Equal(("STK_InStock", "CK02"), (barcode.LastExecBillKey, barcode.StockNumber));
        // Once the bill is submitted, the transaction can no longer be shown.
        Assert.False((await app.GetAsync("pda/show", new { tranId })).Ok);
    }

    [Fact]
    public async Task MaterialListScannedByBillNoIsPickedOutOfStock()
    {
        var d = new PdaData(app);
        // This barcode starts in stock 11 (CK01) with no source bill, which makes it a candidate
        // for picking.
        var b1 = d.Barcode("5001", 12, null, "11", "CK01");
        var tranId = await PdaData.Open(app, PdaData.PpbomPick);
        // Scanning the material list's bill number makes it the source bill, instead of picking it
        // through a lookup.
        var source = await PdaData.Scan(app, tranId, "PPBOM001");
        Assert.Equal(["PPBOM001"], source.Result["sourceBill"].AsArray().Select(r => (string)r));
        await PdaData.Scan(app, tranId, b1);
        var submit = await app.PostAsync("pda/submit", new { tranId, key = PdaData.PpbomPick });
        Assert.True(submit.Ok, submit.ToString());
        Assert.False(d.Find(b1).IsInStock);
    }

    [Fact]
    public async Task ScansOutsideTheSourceOrBeyondItAreRefused()
    {
        var d = new PdaData(app);
        var tranId = await PdaData.Open(app, PdaData.PoInStock);
        // A barcode scanned before any source bill is chosen is refused with Pda1011.
        var noSource = await PdaData.Scan(app, tranId, d.Barcode("5001", 5));
        Assert.Contains("Pda1011", noSource.Message);

        await PdaData.Select(app, PdaData.PoInStock, tranId, "SourceInfo", "1001", "SourceInfo");
        // 90 of material 5001 against the 100 asked for on entry 2001.
        var b1 = d.Barcode("5001", 90, "1001");
        await PdaData.Scan(app, tranId, b1);
        // Scanning the same barcode a second time gives Pda1015.
        Assert.Contains("Pda1015", (await PdaData.Scan(app, tranId, b1)).Message);
        // 90 + 11 = 101, which is more than 100, so Pda1014.
        Assert.Contains("Pda1014", (await PdaData.Scan(app, tranId, d.Barcode("5001", 11, "1001"))).Message);
        // Unknown codes and unknown source ids are echoed back in the message.
        Assert.Contains("NOPE", (await PdaData.Scan(app, tranId, "NOPE")).Message);
        Assert.Contains("9999", (await PdaData.Select(app, PdaData.PoInStock, tranId, "SourceInfo", "9999", "SourceInfo")).Message);
    }

    [Fact]
    public async Task ChangedAndDeletedBarcodesAreMatchedAgain()
    {
        var d = new PdaData(app);
        var tranId = await PdaData.Open(app, PdaData.PoInStock);
        await PdaData.Select(app, PdaData.PoInStock, tranId, "SourceInfo", "1001", "SourceInfo");
        var b1 = d.Barcode("5001", 60, "1001");
        var b2 = d.Barcode("5001", 40, "1001");
        await PdaData.Scan(app, tranId, b1);
        await PdaData.Scan(app, tranId, b2);
        var id1 = d.Find(b1).Id;
        // 60 + 40 fill the 100 exactly, and changing b1's scan quantity to 25 gives 25 + 40 = 65.
        var modified = await app.PostAsync("pda/fieldModify", new { tranId, fieldDataKey = $"BarcodeList.{id1}.ScanQty", value = "25" });
        Assert.Equal(65, PdaData.Details(modified)["[WL001]螺丝"]);
        // 70 + 40 = 110, which is more than 100, so the change is refused with the same code as an
        // over-scan.
        var tooMuch = await app.PostAsync("pda/fieldModify", new { tranId, fieldDataKey = $"BarcodeList.{id1}.ScanQty", value = "70" });
        Assert.Contains("Pda1014", tooMuch.Message);
        // Deleting b1 leaves only b2's 40.
        var deleted = await app.PostAsync("pda/deleteBarcode", new { tranId, detailId = $"{id1}" });
        Assert.Equal(40, PdaData.Details(deleted)["[WL001]螺丝"]);
        // A detail id that is not in the scanned list gives Pda1029.
        Assert.Contains("Pda1029", (await app.PostAsync("pda/deleteBarcode", new { tranId, detailId = "1" })).Message);
    }
}
