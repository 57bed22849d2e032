/*
 * Tests of checked packing on the handheld, with the ERP material read from a JSON file. NewScreen
 * writes BD_MATERIAL.json into a fresh temp folder and points the static K3CloudStore.DataFolder
 * at it before making the client, so each test calls it first. A box is scanned, then barcodes.
 * Submit binds the barcodes to the box only when their total matches the box quantity, and checks
 * again at submit that each barcode is still in stock.
 */
using Kingdee.CDP.WebApi.SDK.Core;
using Lanvirex.Core.Entity;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Checked packing on the handheld: in-stock barcodes of the box's material fill the box (quantity in thousands) exactly.</summary>
public class PackageCheckBarTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>The screen, with the ERP holding material WL001 (5001).</summary>
    private PdaModelClient NewScreen()
    {
        // A new GUID-named folder on each call keeps one test's material file apart from
        // another's; DataFolder is static, so the last call is the one in effect.
        var folder = Path.Combine(Path.GetTempPath(), $"lanvirex-k3-{Guid.NewGuid():N}");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "BD_MATERIAL.json"), """{"Rows":[{"FMaterialId":5001,"FNumber":"WL001","F_asdf_Combo":"0"}]}""");
        K3CloudStore.DataFolder = folder;
        return new PdaModelClient(app, "PackageCheckBar");
    }

    [Fact]
    public async Task BoxIsBoundOnlyWhenItsQuantityIsReached()
    {
        var pda = NewScreen();
        // The box holds 5000 pieces, shown as 5.00K; the barcode quantities below count in
        // thousands.
        var box = pda.Insert(new BarPackage { PackageBarcode = PdaModelClient.Code("BOX"), MaterialId = "5001", MaterialNumber = "WL001", Qty = 5000 });
        BarBarcode Barcode(decimal qty, string material = "5001") =>
            pda.Insert(new BarBarcode { Barcode = PdaModelClient.Code("B"), MaterialId = material, MaterialNumber = "WL001", Qty = qty, IsInStock = true });
        var (b1, b2, b3) = (Barcode(3), Barcode(1), Barcode(2));
        await pda.Open();
        await pda.Scan(box.PackageBarcode);
        // Material 5002 differs from the box's 5001, so the scan is refused as a mismatch.
        Assert.Contains("不一致", (await pda.Scan(Barcode(1, "5002").Barcode)).Message);
        await pda.Scan(b1.Barcode);
        await pda.Scan(b2.Barcode);
        // 3 + 1 = 4K is short of the box's 5K, so submit is refused with the box quantity in the
        // message.
        Assert.Contains("箱码数量为[5.00]K", (await pda.Submit()).Message);
        // Adding b3 would make 3 + 1 + 2 = 6K, above 5K, so the scan is refused.
        Assert.Contains("箱码数量为[5.00]K", (await pda.Scan(b3.Barcode)).Message);
        await pda.Delete("barcode", $"{b2.Id}");
        // With b2 removed, 3 + 2 = 5K matches the box, and submit then binds two barcodes.
        await pda.Scan(b3.Barcode);

        Assert.True((await pda.Submit()).Ok);
        Assert.Equal(2, pda.Db.Queryable<BarBarcode>().Count(r => r.ParentPackageId == box.Id));
        // the box's own quantity (pcs) stays through the bind
        Assert.Equal(5000m, pda.Db.Queryable<BarPackage>().First(r => r.Id == box.Id).Qty);
    }

    [Fact]
    public async Task BarcodeThatLeftStockAfterItsScanIsNotBound()
    {
        var pda = NewScreen();
        var box = pda.Insert(new BarPackage { PackageBarcode = PdaModelClient.Code("BOX"), MaterialId = "5001", MaterialNumber = "WL001", Qty = 2000 });
        var b = pda.Insert(new BarBarcode { Barcode = PdaModelClient.Code("B"), MaterialId = "5001", MaterialNumber = "WL001", Qty = 2, IsInStock = true });
        await pda.Open();
        await pda.Scan(box.PackageBarcode);
        Assert.True((await pda.Scan(b.Barcode)).Ok);
        // The barcode is flagged out of stock only after its accepted scan, so the refusal comes
        // from the check at submit.
        pda.Db.Updateable<BarBarcode>().SetColumns(r => new BarBarcode { IsInStock = false }).Where(r => r.Id == b.Id).ExecuteCommand();

        Assert.Contains("不在库", (await pda.Submit()).Message);
        Assert.Equal(0, pda.Db.Queryable<BarBarcode>().Count(r => r.ParentPackageId == box.Id));
    }
}
