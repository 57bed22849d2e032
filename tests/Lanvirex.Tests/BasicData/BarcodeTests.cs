using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;
using static Lanvirex.Tests.BasicData.BasicDataTests;

namespace Lanvirex.Tests.BasicData;

/// <summary>Barcodes: building, containers, code rules, packages, logs, adjusting and bar models.</summary>
public class BarcodeTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// Page responses carry their rows under "items".
    /// </summary>
    private async Task<JsonArray> Items(string route, object body) => (await app.PostAsync(route, body)).Result!["items"]!.AsArray();

    /// <summary>
    /// Null for a missing key; a non-string value throws from GetValue&lt;string&gt;.
    /// </summary>
    private static string S(JsonNode n, string key) => n[key]?.GetValue<string>();

    /// <summary>
    /// The first entry supplies the prefix and the second a 4-digit counter, so rule "BC" numbers
    /// BC0001, BC0002 (see CodeRules_NumberBarcodesAndKeepOneDefaultPerField).
    /// </summary>
    private async Task<long> CodeRule(string number, string prefix) => await Ok(app.PostAsync("sysCodeRule/add", new
    {
        number, name = number,
        entries = new object[] { new { elementType = 0, elementValue = prefix, seq = 1 }, new { elementType = 3, length = 4, seq = 2 } },
    }));

    [Fact]
    public async Task BdBarcodes_AreMadeFromMaterialsWithBatchAndExpiryRulesAndLogged()
    {
        var unit = await Ok(app.PostAsync("bdModel/add?key=BdUnitModel", new { number = "PCS", name = "个" }));
        var m1 = await Ok(app.PostAsync("bdModel/add?key=BdMaterialModel", new { number = "M1", name = "螺丝", unitId = unit, isBatchManage = true }));
        var m2 = await Ok(app.PostAsync("bdModel/add?key=BdMaterialModel", new { number = "M2", name = "钢板", unitId = unit, isKfPeriod = true, expPeriod = 30, expUnit = 0 }));
        var made = (await app.PostAsync("bdBarcode/newBarcode?funcKey=BdMaterialModel", new { comboIds = new[] { new { id = m1, entryId = 0 }, new { id = m2, entryId = 0 } } })).Result!.AsArray();
        Assert.Equal(2, made.Count);
        // newBarcode only drafts one row per combo; the test fills what each material demands: a
        // batch number for the batch-managed M1, a produce date for the shelf-life M2.
        made[0]!["barcode"] = "B1"; made[0]!["batchNo"] = "LOT1"; made[0]!["qty"] = 5;
        made[1]!["barcode"] = "B2"; made[1]!["produceDate"] = "2026-01-01"; made[1]!["qty"] = 3;
        var tran = await Ok(app.PostAsync("bdBarcode/build", new { barcodes = made, isStrictControlMadeQty = true }));

        var built = await Items("bdBarcode/page", new { page = 1, pageSize = 10, buildTranId = tran });
        Assert.Equal(new[] { "M1", "M2" }, built.Select(u => S(u!, "materialNumber")).Order());
        // expPeriod 30 from a produce date on the 1st lands on the 31st of the same month.
        Assert.StartsWith("2026-01-31", S((await app.GetAsync("bdBarcode/getBarcode", new { barcode = "B2" })).Result!, "expiryDate"));
        // One log per built barcode in the transaction.
        Assert.Equal(2, (await Items("bdBarcode/logPage", new { page = 1, pageSize = 10, opTranId = tran })).Count);
        // m1 is batch-managed and this row has no batchNo.
        await Fails(app.PostAsync("bdBarcode/build", new { barcodes = new[] { new { barcode = "B3", materialId = m1, qty = 1 } } }), "BarBarcode1001");

        var b1 = built.Single(u => S(u!, "barcode") == "B1")!["id"]!.GetValue<long>();
        await Ok(app.PostAsync("bdBarcode/disuse", new { barcodeIds = new[] { b1 } }));
        // A barcode can be disused only once.
        await Fails(app.PostAsync("bdBarcode/disuse", new { barcodeIds = new[] { b1 } }), "不能作废");
    }

    [Fact]
    public async Task Containers_BindAndUnbindBarcodesAndLogBoth()
    {
        var unit = await Ok(app.PostAsync("bdModel/add?key=BdUnitModel", new { number = "C-PCS", name = "个" }));
        var m = await Ok(app.PostAsync("bdModel/add?key=BdMaterialModel", new { number = "C-M1", name = "螺丝", unitId = unit }));
        await Ok(app.PostAsync("bdBarcode/build", new { barcodes = new[] { new { barcode = "C1", materialId = m, qty = 2 }, new { barcode = "C2", materialId = m, qty = 3 } } }));
        var ids = (await Items("bdBarcode/page", new { page = 1, pageSize = 10, barcode = "C" })).Select(u => u!["id"]!.GetValue<long>()).ToArray();
        await Ok(app.PostAsync("bdContainer/buildEmpty", new { containerCount = 1, containerNumber = "BOX-1" }));
        // Container numbers are unique.
        await Fails(app.PostAsync("bdContainer/buildEmpty", new { containerCount = 1, containerNumber = "BOX-1" }), "BaseBd1002");
        var box = (await Items("bdContainer/page", new { page = 1, pageSize = 10, number = "BOX-1" })).Single()!["id"]!.GetValue<long>();

        await Ok(app.PostAsync("bdContainer/bindBarcode", new { containerId = box, barcodeIds = ids }));
        Assert.Equal(2, (await app.GetAsync("bdContainer/getForBarcode", new { number = "BOX-1" })).Result!["barcodes"]!.AsArray().Count);
        await Ok(app.PostAsync("bdContainer/unbindBarcode", new { barcodeIds = ids[..1] }));
        var logs = await Items("bdContainerLog/customQueryPage", new { page = 1, pageSize = 10, fieldNames = new[] { "Barcode", "LogType", "MaterialNumber" } });
        // Two bind logs and one unbind log; only the unbind has logType 1.
        Assert.Equal(3, logs.Count);
        Assert.Equal(1, logs.Count(u => u!["logType"]!.GetValue<int>() == 1));
        Assert.All(logs, u => Assert.Equal("C-M1", S(u!, "materialNumber")));
    }

    [Fact]
    public async Task Containers_AreImportedFromTheirTemplateByNumberOnce()
    {
        // The template's first row is the header, so numbers go in rows 2 and 3.
        using var package = new OfficeOpenXml.ExcelPackage(new MemoryStream(await app.Client.GetByteArrayAsync("/api/bdContainer/importTemplate")));
        var sheet = package.Workbook.Worksheets.First();
        (sheet.Cells[2, 1].Value, sheet.Cells[3, 1].Value) = ("IMP-1", "IMP-2");
        // The same bytes are posted twice to check that a repeated import is refused.
        var bytes = package.GetAsByteArray();
        async Task<Envelope> Import()
        {
            using var form = new MultipartFormDataContent { { new ByteArrayContent(bytes), "file", "boxes.xlsx" } };
            return await Envelope.Read(await app.Client.PostAsync("/api/bdContainer/import", form));
        }
        await Ok(Import());
        await Fails(Import(), "IMP-1 已存在");
        // The refused import added no second row for either number.
        Assert.Equal(new[] { "IMP-1", "IMP-2" }, (await Items("bdContainer/page", new { page = 1, pageSize = 10, number = "IMP" })).Select(u => S(u!, "number")).Order());
    }

    [Fact]
    public async Task CodeRules_NumberBarcodesAndKeepOneDefaultPerField()
    {
        var r1 = await CodeRule("BAR", "BC");
        var r2 = await CodeRule("BAR2", "XC");
        await Ok(app.PostAsync("barBarcodeCodeRule/add", new { funcKey = "F1", propertyName = "Barcode", codeRuleId = r1, isDefault = true }));
        // A second default for the same funcKey and field takes over from the first one rather
        // than failing.
        await Ok(app.PostAsync("barBarcodeCodeRule/add", new { funcKey = "F1", propertyName = "Barcode", codeRuleId = r2, isDefault = true }));
        // r1 is already bound to this field.
        await Fails(app.PostAsync("barBarcodeCodeRule/add", new { funcKey = "F1", propertyName = "Barcode", codeRuleId = r1 }), "BarBarcode1003");
        var bindings = (await app.GetAsync("barBarcodeCodeRule/bindingList", new { funcKey = "F1" })).Result!.AsArray();
        // Only r2 stays default, and the rule id comes back as the "codeRuleId_{id}" string.
        Assert.Equal($"codeRuleId_{r2}", S(bindings.Single(u => u!["isDefault"]!.GetValue<bool>())!, "codeRuleId"));

        // A barcode of "codeRuleId_{id}" asks the server to number from that rule; r1 is used
        // here, not the default r2, so the codes start with BC.
        var tran = await Ok(app.PostAsync("barBarcode/build", new
        {
            barcodes = new object[] { new { barcode = $"codeRuleId_{r1}", materialNumber = "E1", qty = 10, funcKey = "F1" },
                new { barcode = $"codeRuleId_{r1}", materialNumber = "E1", qty = 5, isBatchManage = true, batchNo = "L9", funcKey = "F1" } },
        }));
        var built = await Items("barBarcode/page", new { page = 1, pageSize = 10, buildTranId = tran });
        Assert.Equal(new[] { "BC0001", "BC0002" }, built.Select(u => S(u!, "barcode")).Order());
        // isBatchManage without a batchNo fails as in the bd build.
        await Fails(app.PostAsync("barBarcode/build", new { barcodes = new[] { new { barcode = "X", materialNumber = "E2", isBatchManage = true, qty = 1 } } }), "BarBarcode1001");
    }

    [Fact]
    public async Task Packages_HoldBarcodesAndPackagesAndLogEachChange()
    {
        var rule = await CodeRule("PKG", "PK");
        await Ok(app.PostAsync("barBarcode/build", new { barcodes = new[] { new { barcode = "PB1", materialNumber = "E1", qty = 10 }, new { barcode = "PB2", materialNumber = "E1", qty = 5 } } }));
        var ids = (await Items("barBarcode/page", new { page = 1, pageSize = 10, barcode = "PB" })).Select(u => u!["id"]!.GetValue<long>()).ToArray();
        await Ok(app.PostAsync("barPackage/buildEmpty", new { codeRuleId = rule, packageCount = 2 }));
        // Sorted by code, so boxes[0] is PK0001 and boxes[1] PK0002.
        var boxes = (await Items("barPackage/page", new { page = 1, pageSize = 10, packageBarcode = "PK" })).OrderBy(u => S(u!, "packageBarcode")).Select(u => u!["id"]!.GetValue<long>()).ToArray();

        await Ok(app.PostAsync("barPackage/bindBarcode", new { packageId = boxes[0], barcodeIds = ids }));
        // A barcode already in one package cannot be bound to another.
        await Fails(app.PostAsync("barPackage/bindBarcode", new { packageId = boxes[1], barcodeIds = ids[..1] }), "BarBarcode1007");
        var pallet = await Ok(app.PostAsync("barPackage/buildEmpty", new { codeRuleId = rule, packageCount = 1, isPallet = true }));
        // buildEmpty returns the transaction id, not the package id, so the pallet is found by
        // buildTranId.
        var palletId = (await Items("barPackage/page", new { page = 1, pageSize = 10 })).Single(u => u!["buildTranId"]!.GetValue<long>() == pallet)!["id"]!.GetValue<long>();
        await Ok(app.PostAsync("barPackage/bindPallet", new { packageId = palletId, barcodeIds = boxes }));
        // The pallet is PK0003, the third number from the rule, and holds the two boxes.
        Assert.Equal(2, (await app.GetAsync("barPackage/queryPackageBarcode", new { packageBarcode = "PK0003" })).Result!.AsArray().Count);
        await Fails(app.GetAsync("barPackage/queryPackageBarcode", new { packageBarcode = "NOPE" }), "BarPackage1005");
        // Only empty packages can be disused.
        await Fails(app.PostAsync("barPackage/disuse", new { packageIds = new[] { boxes[0] } }), "不是空箱");

        await Ok(app.PostAsync("barPackage/unPackage", new { barcodeIds = ids[..1] }));
        var box = (await app.PostAsync("barPackage/getPackageByPackageBarcode", new { packageBarcode = "PK0001" })).Result!;
        // The box held 10 + 5 = 15; 10 remains only if ids[0] is the 5-qty PB2, so this relies on
        // the page's order.
        Assert.Equal(10m, box["qty"]!.GetValue<decimal>());
        var logs = await Items("barPackageLog/customQueryPage", new { page = 1, pageSize = 20, fieldNames = new[] { "PackageBarcode", "Barcode", "LogType" } });
        // The counts are 3 for types 1, 0 and 2 in turn; they match 3 packages made, 4 bindings (2
        // barcodes plus 2 boxes onto the pallet) and 1 unpacking, with the refused calls adding
        // none. The PK filter keeps out the KP package of another test sharing the fixture.
        Assert.Equal(new[] { 3, 4, 1 }, new[] { 1, 0, 2 }.Select(t => logs.Count(u => S(u!, "packageBarcode").StartsWith("PK") && u!["logType"]!.GetValue<int>() == t)));
    }

    [Fact]
    public async Task Packages_CountABuiltBarcodeAndItsLocalCopyOnce()
    {
        var unit = await Ok(app.PostAsync("bdModel/add?key=BdUnitModel", new { number = "K-PCS", name = "个" }));
        var m = await Ok(app.PostAsync("bdModel/add?key=BdMaterialModel", new { number = "K-M1", name = "螺母", unitId = unit }));
        var tran = await Ok(app.PostAsync("barBarcode/build", new { barcodes = new[] { new { barcode = "BOXED-1", materialNumber = "K-M1", qty = 4 } } }));
        var built = (await Items("barBarcode/page", new { page = 1, pageSize = 10, buildTranId = tran })).Single()!["id"]!.GetValue<long>();
        await Ok(app.PostAsync("bdBarcode/build", new { barcodes = new[] { new { barcode = "K-L1", materialId = m, qty = 15 } } }));
        var local = (await Items("bdBarcode/page", new { page = 1, pageSize = 10, barcode = "K-L1" })).Single()!["id"]!.GetValue<long>();
        var tranBox = await Ok(app.PostAsync("barPackage/buildEmpty", new { codeRuleId = await CodeRule("KPK", "KP"), packageCount = 1 }));
        var box = (await Items("barPackage/page", new { page = 1, pageSize = 10 })).Single(u => u!["buildTranId"]!.GetValue<long>() == tranBox)!["id"]!.GetValue<long>();
        async Task<decimal> Qty() => (await app.GetAsync("barPackage/get", new { id = box })).Result!["qty"]!.GetValue<decimal>();
        async Task<int> Logs(int type) => (await Items("barPackageLog/customQueryPage", new { page = 1, pageSize = 50, fieldNames = new[] { "PackageId", "LogType" } }))
            .Count(u => u!["packageId"]!.GetValue<long>() == box && u["logType"]!.GetValue<int>() == type);

        await Ok(app.PostAsync("barPackage/bindBarcode", new { packageId = box, barcodeIds = new[] { built, local } }));
        // 4 + 15 = 19 with one bind log each: the built barcode counts once.
        Assert.Equal((19m, 2), (await Qty(), await Logs(0)));
        await Ok(app.PostAsync("barPackage/unPackage", new { barcodeIds = new[] { built } }));
        // Unpacking it takes off its 4 and logs one type-2 change.
        Assert.Equal((15m, 1), (await Qty(), await Logs(2)));
    }

    [Fact]
    public async Task BarcodeLogs_CanBeQueriedByBarcodeMaterialAndAdjustedBackByBill()
    {
        await Ok(app.PostAsync("barBarcode/build", new { barcodes = new[] { new { barcode = "X1", materialNumber = "E1", qty = 8, stockNumber = "W2", isInStock = true }, new { barcode = "X2", materialNumber = "E1", qty = 5, stockNumber = "W1", isInStock = true } } }));
        var bars = (await Items("barBarcode/page", new { page = 1, pageSize = 10 })).ToDictionary(u => S(u!, "barcode"), u => u!["id"]!.GetValue<long>());
        async Task Log(string bc, string bill, string from, string to, int origin, int qty)
        {
            await Ok(app.PostAsync("barBarcodeLog/add", new { opTranId = 1, opType = 1, barcodeId = bars[bc], barcode = bc, originQty = origin, opQty = qty, isInStockOrigin = from != null, isInStock = true, targetBillNo = bill, sourceStockNumber = from, targetStockNumber = to }));
            // Spaces the logs in time so that their order by time follows the call order.
            await Task.Delay(20);
        }
        await Log("X1", "RK001", null, "W1", 0, 10);
        await Log("X2", "RK001", null, "W1", 0, 5);
        await Log("X1", "DB002", "W1", "W2", 10, 8);
        var logs = await Items("barBarcodeLog/customQueryPage", new { page = 1, pageSize = 10, fieldNames = new[] { "Barcode", "BarcodeEntityMaterialNumber" } });
        Assert.All(logs, u => Assert.Equal("E1", S(u!, "barcodeEntityMaterialNumber")));

        // RK001 is refused while X1 was moved again later by DB002.
        await Fails(app.PostAsync("barAdjust/queryBarAdjust2BillNo", new { billNo = "RK001" }), "BarAdjust1003");
        // An empty bill number has its own error.
        await Fails(app.PostAsync("barAdjust/queryBarAdjust2BillNo", new { billNo = "" }), "BarAdjust1004");
        await Ok(app.PostAsync("barAdjust/submitBarAdjust2BillNo", new { billNo = "DB002" }));
        var x1 = (await app.GetAsync("barBarcode/getBarcode", new { barcode = "X1" })).Result!;
        // Reverting DB002 puts X1 back in its source stock W1 with its origin qty 10.
        Assert.Equal(("W1", 10m), (S(x1, "stockNumber"), x1["qty"]!.GetValue<decimal>()));
        await Ok(app.PostAsync("barAdjust/submitBarAdjust2BillNo", new { billNo = "RK001" }));
        // RK001 brought X2 in from no stock, so reverting it leaves X2 out of stock.
        Assert.False((await app.GetAsync("barBarcode/getBarcode", new { barcode = "X2" })).Result!["isInStock"]!.GetValue<bool>());
    }

    [Fact]
    public async Task BarModels_AreReadFromTheStoreAndServeTheirBarcodes()
    {
        var content = new
        {
            ModelServiceName = "BarModelService",
            ModelParams = new { BillDataQtyFieldName = "FQty", IsStrictControlMadeQty = true },
            ModelSchema = new { BarcodeListColumns = new[] { new { FieldName = "Barcode", Title = "条码" } } },
        };
        // modelContent is stored as a JSON string, not as an object.
        await Ok(app.PostAsync("sysModelBar/add", new { modelKey = "PurReceive", modelName = "采购入库", modelContent = JsonSerializer.Serialize(content) }));
        await Ok(app.PostAsync("barBarcode/build", new { barcodes = new[] { new { barcode = "R1", materialNumber = "E1", qty = 1, funcKey = "PurReceive" }, new { barcode = "R2", materialNumber = "E1", qty = 2, funcKey = "Other" } } }));

        // field names go out in camel case (CamelCaseValueConverter), as the bill rows' keys do
        Assert.Equal("fQty", S((await app.GetAsync("barModel/getModelParams", new { modelKey = "PurReceive" })).Result!, "billDataQtyFieldName"));
        Assert.Single((await app.GetAsync("barModel/getModelSchema", new { modelKey = "PurReceive" })).Result!["barcodeListColumns"]!.AsArray());
        var page = await Items("barModel/barcodePage?modelKey=PurReceive", new { page = 1, pageSize = 10, fieldNames = new[] { "Id", "Barcode" } });
        // Only barcodes with the model's funcKey are listed, so R2 ("Other") is left out.
        Assert.Equal("R1", S(page.Single()!, "barcode"));
        // the barcode query (条码查询, a seeded preset) builds nothing and lists the barcodes of every model
        var all = await Items("barModel/barcodePage?modelKey=BarBarcodeQuery", new { page = 1, pageSize = 100, fieldNames = new[] { "Barcode" } });
        // Barcodes of other tests sharing the fixture are listed too, so only R1 and R2 are
        // compared.
        Assert.Equal(new[] { "R1", "R2" }, all.Select(u => S(u!, "barcode")).Where(u => u is "R1" or "R2").Order());
        await Ok(app.PostAsync("barModel/disuse?modelKey=PurReceive", new { barcodeIds = new[] { page.Single()!["id"]!.GetValue<long>() } }));
        // An unknown model key fails.
        await Fails(app.GetAsync("barModel/getModelSchema", new { modelKey = "Nope" }), "BarModel1002");
    }

    [Fact]
    public async Task BuiltBarcodes_AreCopiedLocallySoTheSupplierQueryListsThemOnceSent()
    {
        var unit = await Ok(app.PostAsync("bdModel/add?key=BdUnitModel", new { number = "S-PCS", name = "个" }));
        await Ok(app.PostAsync("bdModel/add?key=BdMaterialModel", new { number = "S-M1", name = "垫片", unitId = unit }));
        // Gives markSend a rule for ProjDelivery bill numbers: "SH" plus a 3-digit counter.
        await Ok(app.PostAsync("sysCodeRule/add", new { number = "ProjDelivery_BillNo", name = "送货单", entityName = "ProjDelivery",
            entries = new object[] { new { seq = 1, elementType = 0, elementValue = "SH" }, new { seq = 2, elementType = 3, length = 3 } } }));
        var tran = await Ok(app.PostAsync("barBarcode/build", new { barcodes = new[] { new { barcode = "S1", materialNumber = "S-M1", qty = 4, sourceBillNo = "PO-S" } } }));
        var id = (await Items("barBarcode/page", new { page = 1, pageSize = 10, buildTranId = tran })).Single()!["id"]!.GetValue<long>();
        Assert.True((await app.PostAsync("projDelivery/markSend", new { ids = new[] { id }, deliveryType = "A", arriveDate = "2026-12-20" })).Ok);

        var rows = await Items("projSupplierBarcodeQuery/page", new { page = 1, pageSize = 10, barcode = "S1", isComfirmed = false });
        // srcBillNo carries the sourceBillNo given at build.
        Assert.Equal("S1:S-M1:PO-S", string.Join(",", rows.Select(u => $"{S(u!, "barcode")}:{S(u!, "materialNumber")}:{S(u!, "srcBillNo")}")));
    }
}
