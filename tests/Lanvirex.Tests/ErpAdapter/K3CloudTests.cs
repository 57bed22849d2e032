/*
 * Tests the K3Cloud client on an in-memory ERP that reads JSON files. The constructor writes the
 * files into a fresh temporary folder and points the static K3CloudStore.DataFolder at it, and
 * Dispose restores the old folder. The data holds units with a group rate and a material-specific
 * rate, two purchase orders, flex values that name a stock location, and inventory rows. The tests
 * reach this data through bar-model routes for purchase-order barcodes, through the PDA helpers
 * for source lines and stock queries, and through the ERP setting routes; the setting update is
 * undone in a finally block.
 */
using Kingdee.CDP.WebApi.SDK.Core;
using Lanvirex.Tests.HandheldBills;
using Lanvirex.Tests.Handheld;
using Xunit;

namespace Lanvirex.Tests.ErpAdapter;

/// <summary>The K3Cloud client as the routes that build it use it, on the in-memory ERP preloaded from a folder of its own.</summary>
public class K3CloudTests : IClassFixture<AppFactory>, IDisposable
{
    /// <summary>
    /// Shared by every test of this class, so a setting changed by one test must be put back for
    /// the others.
    /// </summary>
    private readonly AppFactory _app;
    private readonly string _folder = Directory.CreateTempSubdirectory("k3cloud-").FullName;
    private readonly string _oldFolder = K3CloudStore.DataFolder;

    public K3CloudTests(AppFactory app)
    {
        _app = app;
        // Organization 1, numbered 100, matches the FStockOrgId number of the inventory rows and
        // is picked by id 1 in the stock query.
        File.WriteAllText(Path.Combine(_folder, "ORG_Organizations.json"), """{"PkFieldName":"FOrgID","Rows":[{"FOrgID":1,"FNumber":"100","FName":"总公司"}]}""");
        File.WriteAllText(Path.Combine(_folder, "BD_MATERIAL.json"), """{"PkFieldName":"FMATERIALID","Rows":[{"FMATERIALID":501,"FNumber":"WL01","FName":"螺丝"},{"FMATERIALID":503,"FNumber":"WL03","FName":"垫片"}]}""");
        // Pcs and Box share unit group 1, and the group makes a Box 12 Pcs; Box has precision 2.
        File.WriteAllText(Path.Combine(_folder, "BD_UNIT.json"), """
            {"PkFieldName":"FUNITID","Rows":[{"FUNITID":1,"FNumber":"Pcs","FPrecision":0,"FRoundType":"1","FUnitGroupId":1,"FConvertNumerator":1,"FConvertDenominator":1},
              {"FUNITID":2,"FNumber":"Box","FPrecision":2,"FRoundType":"1","FUnitGroupId":1,"FConvertNumerator":12,"FConvertDenominator":1}]}
            """);
        // A rate for material 502 only (1 Box = 10 Pcs), which the source-line test expects to
        // take over from the group's 12.
        File.WriteAllText(Path.Combine(_folder, "BD_UNITCONVERTRATE.json"), """[{"FMaterialId":502,"FCurrentUnitId":2,"FDestUnitId":1,"FConvertNumerator":10,"FConvertDenominator":1}]""");
        // PO1 (600) gives each line a stock base quantity with an amount already joined. PO2 (610)
        // has one line of 30 Pcs for the build-limit test.
        File.WriteAllText(Path.Combine(_folder, "PUR_PurchaseOrder.json"), """
            [{"FID":600,"FBillNo":"PO1","FReceiveOrgId":{"FID":1,"FNumber":"100","FName":"总公司"},"FPOOrderEntry":[
              {"FEntryID":601,"FMaterialId":{"FID":501,"FMasterId":501,"FNumber":"WL01"},"FBaseUnitId":{"FID":1},"FStockUnitID":{"FID":1},"FStockBaseQty":100,"FSTOCKJOINBASEQTY":40},
              {"FEntryID":602,"FMaterialId":{"FID":502,"FMasterId":502,"FNumber":"WL02"},"FBaseUnitId":{"FID":1},"FStockUnitID":{"FID":2},"FStockBaseQty":120,"FSTOCKJOINBASEQTY":20}]},
             {"FID":610,"FBillNo":"PO2","FPOOrderEntry":[{"FEntryID":611,"FSeq":1,"FMaterialId":{"FID":501,"FMasterId":501,"FNumber":"WL01"},"FQty":30,"FUnitId":{"FID":1,"FNumber":"Pcs"}}]}]
            """);
        // FF1 and FF2 are the flex fields. Detail 801 sets FF1 to A/A区 and FF2 to 01/01架, which
        // names location 801 as [A.01]A区.01架.
        File.WriteAllText(Path.Combine(_folder, "BD_FLEXVALUES.json"), """[{"FFlexNumber":"FF1"},{"FFlexNumber":"FF2"}]""");
        File.WriteAllText(Path.Combine(_folder, "BD_FLEXVALUESDETAIL.json"), """[{"FID":801,"FF1":{"FNumber":"A","FName":"A区"},"FF2":{"FNumber":"01","FName":"01架"}}]""");
        // I1 is 30 base Pcs of WL01 at location 801 with stock unit Box (2). I2, of WL03, has
        // stock unit 99, and no rate to unit 99 is seeded.
        File.WriteAllText(Path.Combine(_folder, "STK_Inventory.json"), """
            [{"FID":"I1","FMaterialId":{"FMasterId":501,"FNumber":"WL01","FName":"螺丝"},"FStockId":{"FID":700,"FNumber":"CK01","FName":"原料仓"},"FStockLocId":801,"FBaseQty":30,
              "FBaseUnitId":{"FID":1},"FStockUnitId":{"FID":2,"FName":"箱"},"FStockOrgId":{"FNumber":"100"}},
             {"FID":"I2","FMaterialId":{"FMasterId":503,"FNumber":"WL03","FName":"垫片"},"FStockId":{"FID":700,"FNumber":"CK01","FName":"原料仓"},"FBaseQty":5,
              "FBaseUnitId":{"FID":1},"FStockUnitId":{"FID":99,"FName":"卷"},"FStockOrgId":{"FNumber":"100"}}]
            """);
        K3CloudStore.DataFolder = _folder;
    }

    public void Dispose()
    {
        // Restored before the delete, so the store never points at a removed folder.
        K3CloudStore.DataFolder = _oldFolder;
        Directory.Delete(_folder, true);
    }

    /// <summary>
    /// Every bar call goes to the K3CloudPurPurchaseOrder model.
    /// </summary>
    private Task<Envelope> Bar(string action, object body) => _app.PostAsync($"barModel/{action}?modelKey=K3CloudPurPurchaseOrder", body);

    [Fact]
    public async Task PurchaseOrderBarcodesCannotExceedTheLine()
    {
        var made = (await Bar("newBarcode", new { perQty = 12, comboIds = new[] { new { id = "610", entryId = "611" } } })).Result.AsArray();
        for (var i = 0; i < made.Count; i++) made[i]["barcode"] = $"PO-{i}";
        // The first build uses all 30 of the line.
        Assert.True((await Bar("build", new { barcodes = made.ToJsonString() })).Ok);
        // Renumbered so the second build differs only in its barcode texts; it is refused on
        // quantity because the line's 30 are already made.
        for (var i = 0; i < made.Count; i++) made[i]["barcode"] = $"PO-X{i}";
        Assert.Contains("已制作数量30大于源单数量", (await Bar("build", new { barcodes = made.ToJsonString() })).Message);
    }

    [Fact]
    public async Task SourceLinesShowTheRemainingQtyInTheBillUnit()
    {
        // Opens a PDA transaction on the purchase in-stock model and picks purchase order 600 as
        // its source.
        var tranId = await PdaData.Open(_app, PdaData.PoInStock);
        var source = await PdaData.Select(_app, PdaData.PoInStock, tranId, "SourceInfo", "600", "SourceInfo");
        Assert.True(source.Ok, source.ToString());
        // 100-40 pieces stay pieces; 120-20 pieces are 10 boxes by the material's own rate (10), not the unit group's (12)
        Assert.Equal([60m, 10m], source.Result["destData"]["details"].AsArray().Select(r => (decimal)r["qty"]));
    }

    [Fact]
    public async Task ErpStockRowsNameTheirLocationAndShowQtyInTheStockUnit()
    {
        // Queries stock for organization 1 and material 501 through the PDA inventory model; the
        // search must return exactly one row, I1.
        var pda = new PdaModelClient(_app, "PdaCloudInventoryQueryModel");
        await pda.Open();
        await pda.Select("sources.org", "1");
        await pda.Select("sources.Material", "501");
        var row = (await pda.Select("sourceSearch", "")).Result["sources"].AsArray().Single();
        // 30 pieces are 2.5 boxes by the unit group (12 a box); location 801 is named from its flex values
        Assert.Equal(("[CK01]原料仓 [A.01]A区.01架", "2.5 箱"), ((string)row["value"], (string)row["subValue"]));
        // WL03 is stocked in unit 99 and no rate runs from base unit 1 to 99, so the search fails
        // with that unit pair in its message.
        await pda.Select("sources.Material", "503");
        Assert.Contains("没有单位[1]到单位[99]的换算率", (await pda.Select("sourceSearch", "")).Message);
    }

    [Fact]
    public async Task ErpSettingIsSeededAndItsCheckStopsTheErpScreens()
    {
        // Reads the setting seeded for this tenant id.
        var setting = await _app.GetAsync("erpSetting/get", new { tenantId = 1300000000001 });
        Assert.True(setting.Ok, setting.ToString());
        Assert.Equal("http://localhost/k3cloud/", (string)setting.Result["serverUrl"]);

        // A deep copy, so setting.Result stays untouched and can be written back in finally.
        var blank = setting.Result.DeepClone();
        blank["serverUrl"] = "";
        Assert.True((await _app.PostAsync("erpSetting/update", blank)).Ok);
        try
        {
            // With the server address blank, the bill page stops at the setting check.
            var page = await Bar("billPage", new { page = 1, pageSize = 10 });
            Assert.Contains("服务器地址不能为空", page.Message);
        }
        finally
        {
            // Puts the seeded setting back even when the assertion fails, so the other tests of
            // the class still reach the ERP.
            Assert.True((await _app.PostAsync("erpSetting/update", setting.Result)).Ok);
        }
    }
}
