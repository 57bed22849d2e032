/*
 * Drives the handheld palletizing models end to end through PdaModelClient: rows are inserted
 * straight into the store, a transaction is opened, fields are set and barcodes are scanned in
 * order, then the submit result is checked against the stored parent links. Each test builds its
 * own uniquely coded pallets and cartons, so tests that share the AppFactory fixture do not see
 * each other's rows. The last two tests use the PalletEx model, where a carton is put on a pallet
 * and taken off again, and a carton already on another pallet is refused when it is scanned.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Palletizing on the handheld: the pallet is scanned, then the boxes (up to the entered count), submit puts them on it.</summary>
public class PalletTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task ScannedBoxesArePutOnTheScannedPallet()
    {
        // Palletize flow: the pallet scan asks for the count, the fields are set, and the checks
        // that follow run in the order the model expects.
        var pda = new PdaModelClient(app, "Palletize");
        // Pallet and boxes are the same kind of row, a top-level BarPackage with ParentPackageId
        // 0, so one helper makes both.
        BarPackage Box() => pda.Insert(new BarPackage { PackageBarcode = PdaModelClient.Code("BOX"), ParentPackageId = 0, Qty = 1 });
        var pallet = Box();
        var (box1, box2, box3) = (Box(), Box(), Box());
        await pda.Open();
        // Scanning the pallet before the fields are set only prompts for the pallet count.
        Assert.Contains("装托数量", (await pda.Scan(pallet.PackageBarcode)).Message);
        await pda.Field("Status", "1");
        await pda.Field("IsNew", "false");
        await pda.Field("qty", "2");
        // An unknown pallet code is refused with BarPackage1005, and the pallet is then scanned
        // again so the boxes have a pallet to go on.
        Assert.Contains("BarPackage1005", (await pda.Scan("NO-PALLET")).Message);
        await pda.Scan(pallet.PackageBarcode);
        await pda.Scan(box1.PackageBarcode);
        // A second scan of the same box is refused rather than counted twice.
        Assert.Contains("BarBarcode1006", (await pda.Scan(box1.PackageBarcode)).Message);
        await pda.Scan(box2.PackageBarcode);
        // With qty set to 2, the third box is refused, so only box1 and box2 may end up on the
        // pallet.
        Assert.Contains("超出装托数量", (await pda.Scan(box3.PackageBarcode)).Message);

        var submit = await pda.Submit();
        Assert.True(submit.Ok, submit.ToString());
        var onPallet = pda.Db.Queryable<BarPackage>().Where(r => r.ParentPackageId == pallet.Id).Select(r => r.PackageBarcode).ToList();
        // Both sides are sorted, so the check does not depend on the order in which the store
        // returns rows.
        Assert.Equal(new[] { box1.PackageBarcode, box2.PackageBarcode }.Order(), onPallet.Order());
    }

    [Fact]
    public async Task PalletExPutsACartonOnThenTakesItOff()
    {
        var pda = new PdaModelClient(app, "PalletEx");
        var pallet = pda.Insert(new BarPackage { PackageBarcode = PdaModelClient.Code("P"), ParentPackageId = 0, MaterialNumber = "PM1", Qty = 1000 });
        var carton = pda.Insert(new BarPackage { PackageBarcode = PdaModelClient.Code("BX"), ParentPackageId = 0, MaterialNumber = "PM1", Qty = 1 });
        var label = pda.Insert(new BarBarcode { Barcode = PdaModelClient.Code("B"), MaterialNumber = "PM1", Qty = 1, ParentPackageId = carton.Id, Status = BarcodeStatus.Init });
        // The same scans are submitted twice, first with Status 1 and then with Status 2, and a
        // fresh Open gives each pass its own transaction.
        foreach (var status in new[] { "1", "2" })
        {
            await pda.Open();
            await pda.Field("Status", status);
            await pda.Scan(pallet.PackageBarcode);
            await pda.Scan(carton.PackageBarcode);
            var submit = await pda.Submit();
            Assert.True(submit.Ok, submit.ToString());
            // In marked the carton's barcodes with its id (Out finds the carton by it); the pallet keeps its own quantity
            Assert.Equal(($"{carton.Id}", 1000m), (pda.Db.Queryable<BarBarcode>().First(r => r.Id == label.Id).Ex1, pda.Db.Queryable<BarPackage>().First(r => r.Id == pallet.Id).Qty));
        }
        // After the second pass the carton is top-level again, with ParentPackageId 0.
        Assert.Equal(0L, pda.Db.Queryable<BarPackage>().First(r => r.Id == carton.Id).ParentPackageId);
    }

    [Fact]
    public async Task PalletExRefusesACartonOnAnotherPallet()
    {
        var pda = new PdaModelClient(app, "PalletEx");
        var first = pda.Insert(new BarPackage { PackageBarcode = PdaModelClient.Code("P"), ParentPackageId = 0, MaterialNumber = "PM1", Qty = 1000 });
        var second = pda.Insert(new BarPackage { PackageBarcode = PdaModelClient.Code("P"), ParentPackageId = 0, MaterialNumber = "PM1", Qty = 1000 });
        // The carton starts out already linked to the first pallet.
        var carton = pda.Insert(new BarPackage { PackageBarcode = PdaModelClient.Code("BX"), ParentPackageId = first.Id, MaterialNumber = "PM1", Qty = 1 });
        pda.Insert(new BarBarcode { Barcode = PdaModelClient.Code("B"), MaterialNumber = "PM1", Qty = 1, ParentPackageId = carton.Id, Status = BarcodeStatus.Init });
        await pda.Open();
        await pda.Field("Status", "1");
        await pda.Scan(second.PackageBarcode);

        // The refusal names the pallet that already holds the carton, not the one scanned in this
        // transaction.
        Assert.Contains($"箱码已经被装拖到: {first.PackageBarcode}", (await pda.Scan(carton.PackageBarcode)).Message);
    }
}
