/*
 * Checks that once a label has been split through PdaSplitBdBarcodeModel, a new transaction of the
 * same model rejects a scan of that label with Pda1013, the same code an unknown label gets.
 */
using Lanvirex.Core.Entity;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>A label retired by a split is not split again.</summary>
public class RetiredLabelTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task ASplitLabelCannotBeSplitAgain()
    {
        var pda = new PdaModelClient(app, "PdaSplitBdBarcodeModel");
        var material = pda.Insert(new BdMaterial { Number = PdaModelClient.Code("M"), Name = "螺丝" });
        var label = pda.Insert(new BdBarcode { Barcode = PdaModelClient.Code("L"), MaterialId = material.Id, Qty = 10 });
        await pda.Open();
        await pda.Scan(label.Barcode);
        // The two quantities 5 and 3 add up to 8, which is within the label's 10, so the split
        // goes through.
        Assert.True((await pda.Submit("submit", """{"splitQtys":[5,3]}""")).Ok);

        // A second client opens a separate transaction, so the refusal comes from the label's
        // stored state and not from the first session.
        var again = new PdaModelClient(app, "PdaSplitBdBarcodeModel");
        await again.Open();
        Assert.Contains("Pda1013", (await again.Scan(label.Barcode)).Message);
    }
}
