/*
 * Tests the K3Cloud bill screens against an in-memory ERP that reads JSON files. ErpBillData
 * writes one bill per form into a fresh temporary folder and points the static
 * K3CloudStore.DataFolder at it for the life of each test. Dispose puts the old folder back. Route
 * turns a screen name and an action into either a bar-model route or a package route. Each test
 * lists bill lines through the page action and asks newBarcode to split chosen lines by a
 * per-barcode quantity; the build tests also number the proposed barcodes by hand, build them, and
 * check that the made quantity is counted back on the line.
 */
using Kingdee.CDP.WebApi.SDK.Core;
using Xunit;

namespace Lanvirex.Tests.ErpAdapter;

/// <summary>The ERP bills of each test (a K3Cloud data folder of its own) and the routes of the bill screens.</summary>
public abstract class ErpBillData : IDisposable
{
    /// <summary>
    /// Shared by every test of a class through IClassFixture, so barcodes built by one test stay in
    /// the store for the other tests of that class.
    /// </summary>
    protected readonly AppFactory _app;
    /// <summary>
    /// xUnit constructs the class for each test, so each test gets a new folder; Dispose deletes it
    /// with its files.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("k3bills-").FullName;
    /// <summary>
    /// Read before the constructor replaces it, so Dispose can restore whichever folder was in
    /// force.
    /// </summary>
    private readonly string _oldFolder = K3CloudStore.DataFolder;

    protected ErpBillData(AppFactory app)
    {
        _app = app;
        // Material WL01 and unit Pcs, each under both casings of its key (FMaterialId/FMaterialID,
        // FUnitID/FUnitId), pasted into every entry line.
        const string m = """ "FMaterialId":{"FMasterId":501,"FNumber":"WL01","FName":"螺丝"},"FMaterialID":{"FMasterId":501,"FNumber":"WL01","FName":"螺丝"},"FUnitID":{"FID":1,"FNumber":"Pcs"},"FUnitId":{"FID":1,"FNumber":"Pcs"} """;
        // Writes {form}.json holding one bill with FID id, bill number B{id}, any extra head
        // fields (head must begin with a comma) and two lines under entity: entry id+1 of 25 and
        // entry id+2 of 5 in the field named by qty. For id 100 this gives B100 with entries 101
        // (25) and 102 (5).
        void Bill(string form, int id, string entity, string qty, string head = "") => File.WriteAllText(Path.Combine(_folder, form + ".json"),
            $$"""[{"FID":{{id}},"FBillNo":"B{{id}}","FDate":"2026-12-01"{{head}},"{{entity}}":[{"FEntryID":{{id + 1}},"FSeq":1,{{m}},"{{qty}}":25},{"FEntryID":{{id + 2}},"FSeq":2,{{m}},"{{qty}}":5}]}]""");
        // Only the sale order carries a customer, and only the delivery notice carries document
        // and close status fields.
        Bill("SAL_SaleOrder", 100, "FSaleOrderEntry", "FQty", ""","FCustId":{"FNumber":"C1","FName":"客户"}""");
        Bill("SAL_DELIVERYNOTICE", 200, "FEntity", "FQty", ""","FDocumentStatus":"C","FCLOSESTATUS":"A" """);
        Bill("SAL_RETURNNOTICE", 300, "FEntity", "FQty");
        Bill("PUR_ReceiveBill", 400, "FDetailEntity", "FActReceiveQty");
        Bill("PRD_ReturnMtrl", 500, "FEntity", "FQty");
        // Production order 600 is read by the code-defined BarK3CloudPrdMoModel tests, not through
        // Route.
        Bill("PRD_MO", 600, "FTreeEntity", "FQty");
        // Materials use the table form with PkFieldName and Rows; WL02, with specification D6, is
        // the row the material filter should find.
        File.WriteAllText(Path.Combine(_folder, "BD_MATERIAL.json"), """
            {"PkFieldName":"FMATERIALID","Rows":[{"FMATERIALID":501,"FNumber":"WL01","FName":"螺丝","FSpecification":"M6","FStoreUnitID":{"FID":1,"FNumber":"Pcs"}},
              {"FMATERIALID":502,"FNumber":"WL02","FName":"垫片","FSpecification":"D6","FStoreUnitID":{"FID":1,"FNumber":"Pcs"}}]}
            """);
        // Two employees, which is the count the employee page expects.
        File.WriteAllText(Path.Combine(_folder, "BD_Empinfo.json"), """[{"FID":11,"FNumber":"E01","FName":"张三"},{"FID":12,"FNumber":"E02","FName":"李四"}]""");
        // The folder is static, so it holds for everything reading the store until Dispose
        // restores the old one.
        K3CloudStore.DataFolder = _folder;
    }

    public void Dispose()
    {
        // Restored before the delete, so the store is never left pointing at a removed folder.
        K3CloudStore.DataFolder = _oldFolder;
        Directory.Delete(_folder, true);
    }

    /// <summary>The obsolete bill screens are reached through the bar models seeded under their keys (K3Cloud...), the package screens by their routes.</summary>
    protected static string Route(string screen, string action) => screen.StartsWith("K3Cloud")
        ? $"barModel/{(action == "page" ? "billPage" : action)}?modelKey={screen}" : $"erp/k3Cloud/{screen}/{action}";

}

/// <summary>The K3Cloud bill screens: list the ERP lines and make barcodes of the chosen ones.</summary>
public class ErpBillTests(AppFactory app) : ErpBillData(app), IClassFixture<AppFactory>
{
    /// <summary>
    /// Each screen is paired with the FID of the bill its form file holds; all three package
    /// screens read delivery notice 200.
    /// </summary>
    [Theory]
    [InlineData("K3CloudSalSaleOrder", 100)]
    [InlineData("K3CloudSalDeliveryNotice", 200)]
    [InlineData("K3CloudSalReturnNotice", 300)]
    [InlineData("K3CloudPurReceiveBill", 400)]
    [InlineData("K3CloudPrdReturnMtrl", 500)]
    [InlineData("packageSalDeliveryNotice", 200)]
    [InlineData("packageSalDeliveryNoticeToHn", 200)]
    [InlineData("packageSalDeliveryNoticeToHnIn", 200)]
    public async Task BillLinesAreListedAndSplitIntoBarcodes(string screen, int id)
    {
        // For K3CloudSalSaleOrder, Route gives barModel/billPage?modelKey=K3CloudSalSaleOrder; for
        // packageSalDeliveryNotice it gives erp/k3Cloud/packageSalDeliveryNotice/page.
        var page = await _app.PostAsync(Route(screen, "page"), new { page = 1, pageSize = 10 });
        Assert.True(page.Ok, page.ToString());
        // Both entries of the bill, id+1 then id+2.
        Assert.Equal([id + 1, id + 2], page.Result["items"].AsArray().Select(u => u["fEntryID"].GetValue<int>()));

        // Both lines of the bill, each named by its bill id and entry id as strings.
        var lines = new[] { new { id = $"{id}", entryId = $"{id + 1}" }, new { id = $"{id}", entryId = $"{id + 2}" } };
        // These proposals are never built, so this class counts nothing as made.
        var barcodes = await _app.PostAsync(Route(screen, "newBarcode"), new { perQty = 10, comboIds = lines });
        Assert.True(barcodes.Ok, barcodes.ToString());
        // At perQty 10, the line of 25 splits into 10, 10 and 5, and the line of 5 gives a single
        // 5; every barcode is material WL01.
        Assert.Equal([10m, 10m, 5m, 5m], barcodes.Result.AsArray().Select(u => u["qty"].GetValue<decimal>()));
        Assert.All(barcodes.Result.AsArray(), u => Assert.Equal("WL01", (string)u["materialNumber"]));
    }

    [Fact]
    public async Task EmployeesAreListedFromTheErp()
    {
        // The employee screen is reached by its package route directly.
        var page = await _app.PostAsync("erp/k3Cloud/k3CloudBdEmpinfo/page", new { page = 1, pageSize = 10 });
        Assert.True(page.Ok, page.ToString());
        Assert.Equal(2, page.Result["items"].AsArray().Count);
    }

    [Fact]
    public async Task K3WiseBillModelsAskForTheK3WiseDatabase()
    {
        var page = await _app.PostAsync("barModel/billPage?modelKey=K3WiseBill1", new { page = 1, pageSize = 10 });
        // The shared AppFactory sets no K3 WISE connection string, so the model answers that the
        // connection is missing.
        Assert.Equal("没有配置K3 WISE数据库连接(ErpSetting:K3WiseConnectionString)", page.Message);
    }
}

/// <summary>The bill screens build what they offer and then count it as made (a store of their own).</summary>
public class ErpBillBuildTests(AppFactory app) : ErpBillData(app), IClassFixture<AppFactory>
{
    [Fact]
    public async Task ObsoleteRoutesAreGoneAndTheBarModelBuildsAndCountsWhatItMade()
    {
        // The old salSaleOrder package route answers 404.
        Assert.Equal(404, (await _app.PostAsync("erp/k3Cloud/salSaleOrder/page", new { page = 1, pageSize = 10 })).Status);
        // An empty comboIds list is refused with a message that names ComboIds.
        Assert.Contains("ComboIds", (await _app.PostAsync(Route("K3CloudSalSaleOrder", "newBarcode"), new { perQty = 10, comboIds = Array.Empty<object>() })).Message);

        var line = new[] { new { id = "100", entryId = "101" } };
        var made = (await _app.PostAsync(Route("K3CloudSalSaleOrder", "newBarcode"), new { perQty = 10, comboIds = line })).Result.AsArray();
        // Each proposed barcode is given a unique text before build.
        for (var i = 0; i < made.Count; i++) made[i]["barcode"] = $"SO-{i}";
        // Here build takes the barcodes as one JSON string.
        var built = await _app.PostAsync(Route("K3CloudSalSaleOrder", "build"), new { barcodes = made.ToJsonString() });
        Assert.True(built.Ok, built.ToString());
        var row = (await _app.PostAsync(Route("K3CloudSalSaleOrder", "page"), new { page = 1, pageSize = 10, comboIds = line })).Result["items"][0];
        // 10 + 10 + 5 = 25, so the whole line is counted as made.
        Assert.Equal(25m, row["madeQty"].GetValue<decimal>());
        // With all 25 made, the line proposes no more barcodes.
        Assert.Empty((await _app.PostAsync(Route("K3CloudSalSaleOrder", "newBarcode"), new { comboIds = line })).Result.AsArray());
        var listed = await _app.PostAsync("barModel/barcodePage?modelKey=K3CloudSalSaleOrder", new { page = 1, pageSize = 10, fieldNames = new[] { "SourceBillNo", "Qty" } });
        // Counts only the rows from bill B100, so rows from other tests of this class do not
        // disturb the count of three.
        Assert.Equal(3, listed.Result["items"].AsArray().Count(u => (string)u["sourceBillNo"] == "B100"));
    }

    [Fact]
    public async Task PackedNoticeLinesShowTheirPackedQuantity()
    {
        var line = new[] { new { id = "200", entryId = "201" } };
        // No perQty is given for this line.
        var made = (await _app.PostAsync(Route("packageSalDeliveryNoticeToHnIn", "newBarcode"), new { comboIds = line })).Result.AsArray();
        made[0]["barcode"] = "HN-IN-1";
        // Here the barcodes are sent as the JSON array itself, not as a string.
        var built = await _app.PostAsync(Route("packageSalDeliveryNoticeToHnIn", "build"), new { barcodes = made });
        Assert.True(built.Ok, built.ToString());
        var row = (await _app.PostAsync(Route("packageSalDeliveryNoticeToHnIn", "page"), new { page = 1, pageSize = 10, comboIds = line })).Result["items"][0];
        // Only the first proposal was numbered and built, and the line shows its full 25 as made.
        Assert.Equal(25m, row["madeQty"].GetValue<decimal>());
        Assert.Empty((await _app.PostAsync(Route("packageSalDeliveryNoticeToHnIn", "newBarcode"), new { comboIds = line })).Result.AsArray());
    }

    [Fact]
    public async Task MaterialsAreListedAndMadeIntoBarcodesOfTheGivenQuantity()
    {
        // Specification Like D6 matches WL02 only, since WL01 has M6.
        var found = await _app.PostAsync(Route("K3CloudBdMaterial", "page"), new { page = 1, pageSize = 10, conditions = new[] { new { fieldName = "MaterialIdSpecification", op = "Like", value = "D6" } } });
        Assert.Equal(["WL02"], found.Result["items"].AsArray().Select(u => (string)u["fNumber"]));

        // A material has no line quantity, so totalQty 25 at perQty 10 gives 10, 10 and 5;
        // comboIds carries only material id 502.
        var made = (await _app.PostAsync(Route("K3CloudBdMaterial", "newBarcode"), new { perQty = 10, totalQty = 25, comboIds = new[] { new { id = "502" } } })).Result.AsArray();
        Assert.Equal([10m, 10m, 5m], made.Select(u => (decimal)u["qty"]));
        for (var i = 0; i < made.Count; i++) made[i]["barcode"] = $"MAT-{i}";
        Assert.True((await _app.PostAsync(Route("K3CloudBdMaterial", "build"), new { barcodes = made.ToJsonString() })).Ok);
        var listed = await _app.PostAsync(Route("K3CloudBdMaterial", "barcodePage"), new { page = 1, pageSize = 10, fieldNames = new[] { "Barcode", "MaterialNumber", "UnitNumber" } });
        // Sorted because the listing order is not asserted; each barcode shows WL02 and its stock
        // unit Pcs.
        Assert.Equal(["MAT-0:WL02:Pcs", "MAT-1:WL02:Pcs", "MAT-2:WL02:Pcs"], listed.Result["items"].AsArray().Select(u => $"{u["barcode"]}:{u["materialNumber"]}:{u["unitNumber"]}").Order());
    }

    [Fact]
    public async Task CodeDefinedModelsAreRegisteredByClassName()
    {
        // The model is reached with its class name as modelKey. Entry 602 of order 600 holds 5, so
        // the result is one barcode of 5 from bill B600 with func key K3CloudPrdMoService.
        var barcodes = await _app.PostAsync("barModel/newBarcode?modelKey=BarK3CloudPrdMoModel", new { comboIds = new[] { new { id = "600", entryId = "602" } } });
        Assert.True(barcodes.Ok, barcodes.ToString());
        Assert.Equal("B600:5:K3CloudPrdMoService", string.Join(",", barcodes.Result.AsArray().Select(u => $"{u["sourceBillNo"]}:{(decimal)u["qty"]:0}:{u["funcKey"]}")));
    }

    [Fact]
    public async Task ProductionOrderBarcodesTakeTheUnitNumberAsTheirUnitNumber()
    {
        var barcodes = await _app.PostAsync("barModel/newBarcode?modelKey=BarK3CloudPrdMoModel", new { comboIds = new[] { new { id = "600", entryId = "602" } } });
        // Every barcode takes Pcs from the entry's unit field.
        Assert.Equal(["Pcs"], barcodes.Result.AsArray().Select(u => (string)u["unitNumber"]).Distinct());
    }
}
