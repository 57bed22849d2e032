/*
 * Runs PdaSplitBdBarcodeModel against BdBarcode labels tied to a BdMaterial. An unknown code and
 * an oversized split are refused, and a good split writes numbered labels, the first carrying the
 * remainder, while the original label's status changes. The second test disuses the label through
 * the bdBarcode endpoint between the scan and the submit, which shows that submit looks the label
 * up again rather than relying on what was scanned.
 */
using Lanvirex.Core.Entity;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Splitting a label on the handheld: the label is disused and the split quantities and the rest become labels "code-n".</summary>
public class SplitBdBarcodeTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task ScannedLabelIsReplacedByNumberedLabels()
    {
        // Each test inserts its own material and label, so the "-n" rows it queries belong only to
        // it.
        var pda = new PdaModelClient(app, "PdaSplitBdBarcodeModel");
        var material = pda.Insert(new BdMaterial { Number = PdaModelClient.Code("M"), Name = "螺丝" });
        var label = pda.Insert(new BdBarcode { Barcode = PdaModelClient.Code("L"), MaterialId = material.Id, Qty = 10 });
        await pda.Open();
        // An unknown code gets Pda1013, the same code RetiredLabelTests expects for a label that
        // has already been split.
        Assert.Contains("Pda1013", (await pda.Scan("NOPE")).Message);
        await pda.Scan(label.Barcode);
        // A split of 11 is more than the label's quantity of 10.
        Assert.Contains("不能大于", (await pda.Submit("submit", """{"splitQtys":[11]}""")).Message);

        var submit = await pda.Submit("submit", """{"splitQtys":[4]}""");
        Assert.True(submit.Ok, submit.ToString());
        var split = pda.Db.Queryable<BdBarcode>().Where(r => r.Barcode.StartsWith(label.Barcode + "-")).ToList().ToDictionary(r => r.Barcode, r => r.Qty);
        // Splitting 4 from 10 leaves 6, which goes to "-1", and the 4 goes to "-2".
        Assert.Equal(new Dictionary<string, decimal> { [label.Barcode + "-1"] = 6, [label.Barcode + "-2"] = 4 }, split);
        // The status is compared with the value the label was inserted with, so any change counts.
        Assert.NotEqual(label.Status, pda.Db.Queryable<BdBarcode>().First(r => r.Id == label.Id).Status);
    }

    [Fact]
    public async Task LabelDisusedAfterTheScanIsNotSplit()
    {
        var pda = new PdaModelClient(app, "PdaSplitBdBarcodeModel");
        var material = pda.Insert(new BdMaterial { Number = PdaModelClient.Code("M"), Name = "螺丝" });
        var label = pda.Insert(new BdBarcode { Barcode = PdaModelClient.Code("L"), MaterialId = material.Id, Qty = 10 });
        await pda.Open();
        await pda.Scan(label.Barcode);
        // The label is disused through a separate endpoint after it was scanned in this
        // transaction.
        Assert.True((await app.PostAsync("bdBarcode/disuse", new { barcodeIds = new[] { label.Id } })).Ok);

        Assert.Contains("没有找到条码", (await pda.Submit("submit", """{"splitQtys":[4]}""")).Message);
        // The refused submit writes no numbered labels.
        Assert.False(pda.Db.Queryable<BdBarcode>().Any(r => r.Barcode.StartsWith(label.Barcode + "-")));
    }
}
