/*
 * Exercises two packing screens through PdaModelClient. On the Package screen the first scan picks
 * an existing box, later scans collect barcodes that can be deleted and scanned again, and submit
 * binds them with ParentPackageId. On the verify screen a new box code, a customer material number
 * and a quantity are scanned before any barcode. A label already packed in another box is refused
 * there and stays where it was. The verify test points K3CloudStore.DataFolder at its own mapping
 * file.
 */
using Kingdee.CDP.WebApi.SDK.Core;
using Lanvirex.Core.Entity;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Packing on the handheld: the first scan picks the box, later scans add barcodes, submit binds them.</summary>
public class PackageTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task ScannedBarcodesAreBoundToTheScannedBox()
    {
        var pda = new PdaModelClient(app, "Package");
        var box = pda.Insert(new BarPackage { PackageBarcode = PdaModelClient.Code("BOX"), MaterialNumber = "WL001", Qty = 5 });
        var b1 = pda.Insert(new BarBarcode { Barcode = PdaModelClient.Code("B"), MaterialNumber = "WL001", Qty = 2, IsInStock = true });
        var b2 = pda.Insert(new BarBarcode { Barcode = PdaModelClient.Code("B"), MaterialNumber = "WL001", Qty = 3, IsInStock = true });
        await pda.Open();
        // A code matching no box is refused with error code BarPackage1005 in the message.
        Assert.Contains("BarPackage1005", (await pda.Scan("NO-BOX")).Message);
        Assert.Equal(box.PackageBarcode, (string)(await pda.Scan(box.PackageBarcode)).Result["packageNo"]);
        await pda.Scan(b1.Barcode);
        var shown = await pda.Scan(b2.Barcode);
        // The barcode list shows its titles in scan order, b1 then b2.
        Assert.Equal([b1.Barcode, b2.Barcode], shown.Result["barcodes"].AsArray().Select(r => (string)r["title"]));
        // Scanning b1 again is refused with BarBarcode1006.
        Assert.Contains("BarBarcode1006", (await pda.Scan(b1.Barcode)).Message);
        // Deleting b1 by its Id leaves one barcode in the list, after which b1 can be scanned
        // again.
        Assert.Single((await pda.Delete("barcode", $"{b1.Id}")).Result["barcodes"].AsArray());
        await pda.Scan(b1.Barcode);

        Assert.True((await pda.Submit()).Ok);
        var bound = pda.Db.Queryable<BarBarcode>().Where(r => r.ParentPackageId == box.Id).Select(r => r.Barcode).ToList();
        // Both barcodes are bound to the box; the lists are sorted before comparing.
        Assert.Equal(new[] { b1.Barcode, b2.Barcode }.Order(), bound.Order());
    }

    [Fact]
    public async Task VerifyPackingRefusesALabelOfAnotherBoxWithoutCountingIt()
    {
        var folder = Path.Combine(Path.GetTempPath(), $"lanvirex-k3-{Guid.NewGuid():N}");
        Directory.CreateDirectory(folder);
        // Maps CM0000001 to WL001, with no customer or effective flag, so the verify screen can
        // resolve the customer material number scanned below.
        File.WriteAllText(Path.Combine(folder, "SAL_CustMatMapping.json"),
            """[{"FID":8001,"FCustMatNo":"CM0000001","FCustMatName":"客户料","FMaterialId":{"FMasterId":5001,"FNumber":"WL001","FName":"端子"}}]""");
        K3CloudStore.DataFolder = folder;
        var pda = new PdaModelClient(app, "projVerifyPackage");
        var other = pda.Insert(new BarPackage { Id = Yitter.IdGenerator.YitIdHelper.NextId(), PackageBarcode = PdaModelClient.Code("BOX"), Status = 0 });
        var packed = pda.Insert(new BarBarcode { Id = Yitter.IdGenerator.YitIdHelper.NextId(), Barcode = PdaModelClient.Code("B"), MaterialNumber = "WL001", Qty = 5, ParentPackageId = other.Id });
        var free = pda.Insert(new BarBarcode { Id = Yitter.IdGenerator.YitIdHelper.NextId(), Barcode = PdaModelClient.Code("B"), MaterialNumber = "WL001", Qty = 5 });
        await pda.Open();
        // Scanned in order: a new box code, the customer material number, then the quantity 5.
        await pda.Scan(PdaModelClient.Code("NEWBOX"));
        await pda.Scan("CM0000001");
        await pda.Scan("5");
        // packed is already bound to other and is refused.
        Assert.False((await pda.Scan(packed.Barcode)).Ok);
        var shown = await pda.Scan(free.Barcode);
        Assert.True(shown.Ok, shown.ToString());

        Assert.True((await pda.Submit()).Ok);
        // After submit, packed still belongs to other; the refused scan moved nothing.
        Assert.Equal(other.Id, pda.Db.Queryable<BarBarcode>().First(r => r.Id == packed.Id).ParentPackageId);
    }
}
