using Lanvirex.Core.Entity;
using Xunit;

namespace Lanvirex.Tests.Part9;

/// <summary>Palletizing on the handheld: the pallet is scanned, then the boxes (up to the entered count), submit puts them on it.</summary>
public class PalletTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task ScannedBoxesArePutOnTheScannedPallet()
    {
        var pda = new Pda9(app, "Palletize");
        BarPackage Box() => pda.Insert(new BarPackage { PackageBarcode = Pda9.Code("BOX"), ParentPackageId = 0, Qty = 1 });
        var pallet = Box();
        var (box1, box2, box3) = (Box(), Box(), Box());
        await pda.Open();
        Assert.Contains("装托数量", (await pda.Scan(pallet.PackageBarcode)).Message);
        await pda.Field("Status", "1");
        await pda.Field("IsNew", "false");
        await pda.Field("qty", "2");
        Assert.Contains("BarPackage1005", (await pda.Scan("NO-PALLET")).Message);
        await pda.Scan(pallet.PackageBarcode);
        await pda.Scan(box1.PackageBarcode);
        Assert.Contains("BarBarcode1006", (await pda.Scan(box1.PackageBarcode)).Message);
        await pda.Scan(box2.PackageBarcode);
        Assert.Contains("超出装托数量", (await pda.Scan(box3.PackageBarcode)).Message);

        var submit = await pda.Submit();
        Assert.True(submit.Ok, submit.ToString());
        var onPallet = pda.Db.Queryable<BarPackage>().Where(r => r.ParentPackageId == pallet.Id).Select(r => r.PackageBarcode).ToList();
        Assert.Equal(new[] { box1.PackageBarcode, box2.PackageBarcode }.Order(), onPallet.Order());
    }
}
