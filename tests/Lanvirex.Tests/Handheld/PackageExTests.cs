/*
 * Tests of the PackageEx handheld screen, in two classes that each get their own fixture. One
 * packs checked barcodes into a new box named by a code rule; the other unpacks a label from an
 * existing box. Setup rows go straight in through the client. The screen is then set with Field
 * calls (Status, qty, codeRule), fed scans and submitted, and box and barcode rows are read back.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Boxing on the handheld: checked barcodes of one product, up to the entered quantity, go into a new box of the chosen code rule.</summary>
public class PackageExTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task CheckedBarcodesGoIntoANewBox()
    {
        var pda = new PdaModelClient(app, "PackageEx");
        // The first six characters of a generated code serve as the rule number and as the box
        // prefix.
        var prefix = PdaModelClient.Code("X")[..6];
        var rule = pda.Insert(new SysCodeRule { Id = Yitter.IdGenerator.YitIdHelper.NextId(), Number = prefix, Name = "箱码", EntityName = "BarPackage" });
        // A constant element with the prefix, followed by a three-digit serial, so the first box
        // is prefix + "001", the code the box lookup after submit uses.
        pda.Insert(new SysCodeRuleEntry { Id = rule.Id, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 1, ElementType = ElementType.Const, ElementValue = prefix });
        pda.Insert(new SysCodeRuleEntry { Id = rule.Id, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 2, ElementType = ElementType.Serial, Length = 3 });
        var material = pda.Insert(new BdMaterial { Number = PdaModelClient.Code("M"), Name = "成品" });
        BdBarcode Barcode(decimal qty, bool isChecked = true)
        {
            var b = pda.Insert(new BdBarcode { Barcode = PdaModelClient.Code("B"), MaterialId = material.Id, Qty = qty });
            // A barcode counts as checked when a PrdPartsVerificationBarcodeRecord points at it;
            // the fourth barcode below gets none.
            if (isChecked) pda.Insert(new PrdPartsVerificationBarcodeRecord { Id = Yitter.IdGenerator.YitIdHelper.NextId(), EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), BarcodeId = b.Id });
            return b;
        }
        var (b1, b2, b3, unchecked_) = (Barcode(3), Barcode(2), Barcode(1), Barcode(1, false));

        await pda.Open();
        // A scan before the packing quantity is set is refused with a message naming the packing
        // quantity.
        Assert.Contains("装箱数量", (await pda.Scan(b1.Barcode)).Message);
        await pda.Field("Status", "1");
        await pda.Field("qty", "5");
        await pda.Field("codeRule", $"{rule.Id}");
        // The barcode without a verification record is refused with a message naming parts
        // checking.
        Assert.Contains("配件核对", (await pda.Scan(unchecked_.Barcode)).Message);
        await pda.Scan(b1.Barcode);
        await pda.Scan(b2.Barcode);
        // 3 + 2 = 5 fills the entered quantity, and b3's 1 would make 6, so it is refused.
        Assert.Contains("超出装箱数量", (await pda.Scan(b3.Barcode)).Message);

        var submit = await pda.Submit();
        Assert.True(submit.Ok, submit.ToString());
        var box = pda.Db.Queryable<BarPackage>().First(r => r.PackageBarcode == prefix + "001");
        // Only b1 and b2 end up in the box.
        Assert.Equal(2, pda.Db.Queryable<BdBarcode>().Count(r => r.ParentPackageId == box.Id));
    }
}

/// <summary>Unpacking on the handheld (its own store: the screen keeps the user's last mode).</summary>
public class PackageExUnpackTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task UnpackedLabelsLeaveTheBoxAndItsQuantity()
    {
        var pda = new PdaModelClient(app, "PackageEx");
        var material = pda.Insert(new BdMaterial { Number = PdaModelClient.Code("M"), Name = "成品" });
        // The box quantity 6 equals the three labels of 2 placed in it.
        var box = pda.Insert(new BarPackage { Id = Yitter.IdGenerator.YitIdHelper.NextId(), PackageBarcode = PdaModelClient.Code("BOX"), ParentPackageIds = "[0],", Qty = 6 });
        var labels = Enumerable.Range(0, 3).Select(_ => pda.Insert(new BdBarcode { Barcode = PdaModelClient.Code("B"), MaterialId = material.Id, Qty = 2, ParentPackageId = box.Id })).ToList();

        await pda.Open();
        await pda.Field("qty", "6");
        // Status 2 is chosen, then the box and one of its labels are scanned.
        await pda.Field("Status", "2");
        await pda.Scan(box.PackageBarcode);
        await pda.Scan(labels[0].Barcode);
        Assert.True((await pda.Submit()).Ok);
        Assert.Equal(labels.Skip(1).Select(r => r.Id).Order(), pda.Db.Queryable<BdBarcode>().Where(r => r.ParentPackageId == box.Id).Select(r => r.Id).ToList().Order());
        // One label of 2 leaves the box, so its quantity drops from 6 to 4.
        Assert.Equal(4, pda.Db.Queryable<BarPackage>().First(r => r.Id == box.Id).Qty);
    }
}
