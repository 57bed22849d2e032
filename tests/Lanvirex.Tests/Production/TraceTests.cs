using Kingdee.CDP.WebApi.SDK.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Production;

/// <summary>Tracing a raw material lot to the finished barcodes (ERP pick list, BOM and receipts), and the package verification log.</summary>
public class TraceTests : IClassFixture<AppFactory>, IDisposable
{
    private readonly AppFactory _app;
    private readonly string _folder = Directory.CreateTempSubdirectory("k3trace-").FullName;
    private readonly string _oldFolder = K3CloudStore.DataFolder;

    public TraceTests(AppFactory app)
    {
        _app = app;
        // FPPBomEntryId 11 must equal the FEntryID of the BOM entry in the next file, or the lot
        // leads to no order.
        File.WriteAllText(Path.Combine(_folder, "PRD_PickMtrl.json"), """[{"FID":1,"FBillNo":"PK1","FPPBomEntryId":11,"FMaterialId":{"FNumber":"RM1","FName":"钢板"},"FLot":{"FNumber":"L1"}}]""");
        // FMOEntryID 71 is the key that the receipt's FSrcEntryId and the barcodes'
        // SourceBillEntryId must both equal.
        File.WriteAllText(Path.Combine(_folder, "PRD_PPBOM.json"), """[{"FID":2,"FMOEntryID":71,"FMoId":70,"FMOBillNO":"MO1","FPARENTMATERIALID":{"FNumber":"FG1","FName":"成品"},"FEntity":[{"FEntryID":11}]}]""");
        // Receipt entry 81 is the TargetBillEntryId that the In logs below point to.
        File.WriteAllText(Path.Combine(_folder, "PRD_INSTOCK.json"), """[{"FID":3,"FBillNo":"RK1","FDate":"2026-12-01","FEntity":[{"FEntryID":81,"FSrcEntryId":71}]}]""");
        K3CloudStore.DataFolder = _folder;
    }

    public void Dispose()
    {
        K3CloudStore.DataFolder = _oldFolder;
        Directory.Delete(_folder, true);
    }

    [Fact]
    public async Task RawLotLeadsToTheFinishedBarcodesMadeOfIt()
    {
        var d = new ProdData(_app);
        // Appending d.Key keeps these barcodes apart from rows that other tests leave in the
        // shared store; each call returns the new row's id.
        long Bar(string code, BarcodeStatus status) => d.Add(new BarBarcode { Barcode = code + d.Key, MaterialNumber = "FG1", SourceBillNo = "MO1", SourceBillEntryId = "71", IsInStock = true, Status = status, Qty = 1 });
        var kept = Bar("FG-A", BarcodeStatus.Normal);
        var shipped = Bar("FG-B", BarcodeStatus.出库);
        d.Add(new BarBarcodeLog { BarcodeId = kept, Barcode = "FG-A" + d.Key, OpType = BarOpType.In, TargetBillEntryId = "81", CreateTime = DateTime.Now, CreateUserName = "张三" });
        d.Add(new BarBarcodeLog { BarcodeId = shipped, Barcode = "FG-B" + d.Key, OpType = BarOpType.In, TargetBillEntryId = "81", CreateTime = DateTime.Now });
        // Only FG-B has an Out log with a user, so FG-B's outUser is that user and FG-A's outUser
        // is null.
        d.Add(new BarBarcodeLog { BarcodeId = shipped, Barcode = "FG-B" + d.Key, OpType = BarOpType.Out, TargetBillEntryId = "91", CreateTime = DateTime.Now, CreateUserName = "李四" });

        var raw = await _app.PostAsync("rawMaterial/page", new { materialNumber = "RM1", batchNo = "L1", page = 1, pageSize = 10 });
        Assert.True(raw.Ok, raw.ToString());
        // Rows are sorted by barcode because the page's own order is not part of the check.
        var rows = raw.Result["items"].AsArray().OrderBy(u => (string)u["barcode"]).ToList();
        Assert.Equal([("FG-A" + d.Key, null), ("FG-B" + d.Key, "李四")], rows.Select(u => ((string)u["barcode"], (string)u["outUser"])));
        Assert.All(rows, u => Assert.Equal(("RM1", "L1"), ((string)u["rawMaterialNumber"], (string)u["rawBatchNo"])));
        // Without batchNo the page answers with a message asking for the raw material batch number
        // instead of rows.
        Assert.Equal("请输入原材料批号", (await _app.PostAsync("rawMaterial/page", new { materialNumber = "RM1", page = 1, pageSize = 10 })).Message);

        // the finished goods still in stock
        var fin = await _app.PostAsync("finishProduct/page", new { materialNumber = "RM1", batchNo = "L1", page = 1, pageSize = 10 });
        Assert.True(fin.Ok, fin.ToString());
        // FG-B has the same trace as FG-A, but it has the outbound status and an Out log, so only
        // FG-A is listed.
        Assert.Equal(["FG-A" + d.Key], fin.Result["items"].AsArray().Select(u => (string)u["barcode"]));
    }

    [Fact]
    public async Task PackageLogListsTheBoxesOfVerifiedPallets()
    {
        var d = new ProdData(_app);
        // Only this pallet has a verify barcode; the loose package has none.
        var pallet = d.Add(new BarPackage { PackageBarcode = "PL" + d.Key, PackageVerifyBarcode = "V" + d.Key, PackageBarcode1 = "C1" });
        var loose = d.Add(new BarPackage { PackageBarcode = "PX" + d.Key });
        d.Add(new BarPackage { PackageBarcode = "BX1" + d.Key, ParentPackageId = pallet });
        d.Add(new BarPackage { PackageBarcode = "BX2" + d.Key, ParentPackageId = pallet });
        d.Add(new BarPackage { PackageBarcode = "BX3" + d.Key, ParentPackageId = loose });
        // d.Key is part of every package barcode here. Of these, only BX1 and BX2 come back: they
        // are boxes whose parent is verified. The pallets themselves and BX3 are not listed.
        var r = await _app.PostAsync("privibexPackageLog/page", new { packageBarcode = d.Key, page = 1, pageSize = 10 });
        Assert.True(r.Ok, r.ToString());
        Assert.Equal(["BX1" + d.Key, "BX2" + d.Key], r.Result["items"].AsArray().Select(u => (string)u["packageBarcode"]).Order());
        // Each box row carries the verify barcode of its parent pallet.
        Assert.All(r.Result["items"].AsArray(), u => Assert.Equal("V" + d.Key, (string)u["packageverifybarcode"]));
    }
}
