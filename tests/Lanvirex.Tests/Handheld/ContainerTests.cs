/*
 * Turns a scanned container label into a BdContainer and its barcodes on the BdContainerEx screen.
 * Each test inserts a material, builds an eight-field comma label around it, scans it and submits.
 * It then reads BdContainer and BdBarcode back to check how the label fields were split and
 * linked.
 */
using Lanvirex.Core.Entity;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Containers on the handheld: a scanned container label (8 comma fields) becomes a container holding a new barcode.</summary>
public class ContainerTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task ScannedContainerLabelBecomesAContainerWithItsBarcode()
    {
        var pda = new PdaModelClient(app, "BdContainerEx");
        var number = PdaModelClient.Code("M");
        pda.Insert(new BdMaterial { Number = number, Name = "外箱料" });
        // Fields by position: the second is the material number found in BdMaterial, the fourth
        // (12) becomes the barcode Qty 12m, and the fifth (B01) becomes its BatchNo. The whole
        // label string becomes both the container Number and the barcode.
        var label = $"UPC1,{number},外箱料,12,B01,2024-05-01,备注,{PdaModelClient.Code("U")}";
        await pda.Open();
        Assert.Contains("NOPE", (await pda.Scan("NOPE")).Message);
        // Only the material number is swapped for a missing one, so the not-found message comes
        // from the material lookup. The screen is opened again before the valid label is scanned.
        Assert.Contains("不存在", (await pda.Scan(label.Replace(number, "NO-" + number))).Message);
        await pda.Open();
        Assert.Equal(number, (string)(await pda.Scan(label)).Result["billCells"]["Container_MaterialNumber"]);
        // A second scan of the same label is refused because that container is already present.
        Assert.Contains("已经存在", (await pda.Scan(label)).Message);

        Assert.True((await pda.Submit()).Ok);
        var container = pda.Db.Queryable<BdContainer>().First(r => r.Number == label);
        var barcode = pda.Db.Queryable<BdBarcode>().First(r => r.Barcode == label);
        Assert.Equal((container.Id, 12m, "B01"), (barcode.ContainerId, barcode.Qty, barcode.BatchNo));
    }

    [Fact]
    public async Task SerialNumbersScannedAsAListBecomeTheContainersBarcodes()
    {
        var pda = new PdaModelClient(app, "BdContainerEx");
        var number = PdaModelClient.Code("M");
        pda.Insert(new BdMaterial { Number = number, Name = "序列号料", IsSnManage = true });
        var label = $"UPC1,{number},序列号料,2,B01,2024-05-01,备注,{PdaModelClient.Code("U")}";
        var (sn1, sn2) = (PdaModelClient.Code("SN"), PdaModelClient.Code("SN"));
        await pda.Open();
        await pda.Scan(label);
        // A single scan carries both serial numbers, separated by a semicolon.
        var listed = await pda.Scan($"{sn1};{sn2}");
        Assert.True(listed.Ok, listed.ToString());

        Assert.True((await pda.Submit()).Ok);
        var container = pda.Db.Queryable<BdContainer>().First(r => r.Number == label);
        // Comparing the sorted lists shows that the container holds exactly the two listed
        // serials. For this serial-managed material, the label itself is not one of its barcodes.
        Assert.Equal(new[] { sn1, sn2 }.Order(), pda.Db.Queryable<BdBarcode>().Where(r => r.ContainerId == container.Id).Select(r => r.Barcode).ToList().Order());
    }
}
