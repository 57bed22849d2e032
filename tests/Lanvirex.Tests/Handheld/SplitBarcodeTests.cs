/*
 * Exercises PdaSplitBarcodeModel on BarBarcode rows inserted straight into the store. A boxed
 * barcode is refused at scan time, submit needs a scanned barcode and split quantities no larger
 * than that barcode's quantity, and a good split leaves numbered barcodes whose first suffix
 * carries the remainder. A second test checks how a scan chooses between a code and a longer code
 * that ends with it.
 */
using Lanvirex.Core.Entity;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Splitting a barcode on the handheld: the split quantities and the rest become new barcodes "code-n".</summary>
public class SplitBarcodeTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task ScannedBarcodeIsSplitIntoNumberedBarcodes()
    {
        var pda = new PdaModelClient(app, "PdaSplitBarcodeModel");
        var code = PdaModelClient.Code("S");
        pda.Insert(new BarBarcode { Barcode = code, MaterialNumber = "WL001", Qty = 10 });
        // A non-zero ParentPackageId marks the barcode as boxed, which the scan refuses.
        var boxed = pda.Insert(new BarBarcode { Barcode = PdaModelClient.Code("S"), MaterialNumber = "WL001", Qty = 10, ParentPackageId = 1 });
        await pda.Open();
        Assert.Contains("已装箱", (await pda.Scan(boxed.Barcode)).Message);
        // Submitting before any barcode has been accepted is refused.
        Assert.Contains("请先扫描", (await pda.Submit("submit", """{"splitQtys":[3]}""")).Message);
        await pda.Scan(code);
        // The quantities 8 and 3 add up to 11, which is more than the barcode's 10.
        Assert.Contains("不能大于", (await pda.Submit("submit", """{"splitQtys":[8,3]}""")).Message);

        // From 10 the parts 3 and 2 leave a remainder of 5, and the assertion below expects code-1
        // = 5, code-2 = 3 and code-3 = 2.
        Assert.True((await pda.Submit("submit", """{"splitQtys":[3,2]}""")).Ok);
        // Matching on code + "-" selects only the new rows and leaves out the original barcode.
        var split = pda.Db.Queryable<BarBarcode>().Where(r => r.Barcode.StartsWith(code + "-")).ToList().ToDictionary(r => r.Barcode, r => r.Qty);
        Assert.Equal(new Dictionary<string, decimal> { [code + "-1"] = 5, [code + "-2"] = 3, [code + "-3"] = 2 }, split);
    }

    [Fact]
    public async Task FullScanTakesItsOwnLabelAndPartialScanStillMatches()
    {
        var pda = new PdaModelClient(app, "PdaSplitBarcodeModel");
        var code = PdaModelClient.Code("S");
        // The second barcode is the first one's code with "P" in front, so a full scan and a
        // partial scan can each point at a different row.
        pda.Insert(new BarBarcode { Barcode = "P" + code, MaterialNumber = "WL001", Qty = 10 });
        pda.Insert(new BarBarcode { Barcode = code, MaterialNumber = "WL001", Qty = 10 });
        await pda.Open();
        Assert.Equal(code, (string)(await pda.Scan(code)).Result["barcodeCells"]["barcode"]);
        // Only "P" and the first five characters of the code are scanned, yet the scan still
        // resolves to the longer barcode.
        Assert.Equal("P" + code, (string)(await pda.Scan("P" + code[..5])).Result["barcodeCells"]["barcode"]);
    }
}
