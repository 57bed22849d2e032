/*
 * Runs handheld jobs through the pda and pdaModel endpoints and checks what reaches the ERP store
 * held by K3CloudStore.Shared. A test opens a transaction by key and keeps its tranId. It scans
 * source bills, stocks and barcodes made by PdaData, then submits. The saved ERP bill is read back
 * through ErpBill by the bill number the submit returned. Several tests also check the local
 * barcode rows afterwards, such as StockNumber and IsInStock. Others follow lookups, barcode
 * building or the logged ERP API calls.
 */
using Kingdee.CDP.WebApi.SDK.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Cloud;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lanvirex.Tests.HandheldBills;

/// <summary>More handheld jobs: a production report, a transfer, lookups, building barcodes.</summary>
public class PdaJobTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// Views the ERP bill whose number the submit returned in Result.billNo and steps into its
    /// Result.Result object, so it only works after a submit that returned a bill number.
    /// </summary>
    private static JToken ErpBill(string formId, Envelope submit) =>
        K3CloudStore.Shared.View(formId, new JObject { ["Number"] = (string)submit.Result["billNo"] })["Result"]["Result"];

    [Fact]
    public async Task MoBarcodesBecomeAProductionReportInTheErp()
    {
        var d = new PdaData(app);
        // The transaction id from Open is passed to every later call of this job.
        var tranId = await PdaData.Open(app, PdaData.MoReport);
        // Looking up 'MO' in SourceInfo lists MO001 first.
        var found = await app.GetAsync("pda/lookupQuery", new { tranId, lookupKey = "SourceInfo", lookupValue = "MO" });
        Assert.Equal("MO001", (string)found.Result[0]["title"]);
        // The order is selected by its id 4001; the barcodes below are made against the same 4001.
        await PdaData.Select(app, PdaData.MoReport, tranId, "SourceInfo", "4001", "SourceInfo");
        await PdaData.Scan(app, tranId, d.Barcode("5001", 40, "4001"));
        var serial = d.Find(d.Barcode("5002", 15, "4001"));
        // Turning on IsSnManage after the barcode was made is what makes it serial-managed on this
        // scan.
        serial.IsSnManage = true;
        d.Db.Updateable(serial).ExecuteCommand();
        var show = await PdaData.Scan(app, tranId, serial.Barcode);
        // Totals are shown per material: 40 of WL001 and 15 of WL002.
        Assert.Equal(new Dictionary<string, decimal> { ["[WL001]螺丝"] = 40, ["[WL002]螺母"] = 15 }, PdaData.Details(show));
        // A further barcode of 31 of WL001 is refused with Pda1014.
        Assert.Contains("Pda1014", (await PdaData.Scan(app, tranId, d.Barcode("5001", 31, "4001"))).Message);

        var submit = await app.PostAsync("pda/submit", new { tranId, key = PdaData.MoReport });
        Assert.True(submit.Ok, submit.ToString());
        var bill = ErpBill("PRD_MORPT", submit);
        // Quantities go to FFinishQty where the order line is checked (FCheckProduct), else to FQuaQty; each line links its source line.
        Assert.Equal([("WL001", 40m, null, "4101"), ("WL002", null, 15m, "4102")], bill["FENTITY"].Select(e =>
            ((string)e["FMaterialId"]["FNumber"], (decimal?)e["FQuaQty"], (decimal?)e["FFinishQty"], (string)e["FENTITY_Link"][0]["FENTITY_Link_FSId"])));
        Assert.Equal("C", (string)bill["FDocumentStatus"]);
        // A serial-managed barcode is the serial number of its line.
        Assert.Equal([[], [serial.Barcode]], bill["FENTITY"].Select(e => e["FSerialSubEntity"].Select(r => (string)r["FSerialNo"])));
    }

    [Fact]
    public async Task TransferMovesTheBarcodesToTheChosenStock()
    {
        var d = new PdaData(app);
        // Both barcodes lie in stock CK01.
        var b1 = d.Barcode("5001", 20, null, "11", "CK01");
        var b2 = d.Barcode("5001", 25, null, "11", "CK01");
        var tranId = await PdaData.Open(app, PdaData.ApplyTransfer);
        // The transfer application DBSQ001 is scanned first.
        await PdaData.Scan(app, tranId, "DBSQ001");
        // A barcode scanned before the destination stock is refused with Pda1020.
        Assert.Contains("Pda1020", (await PdaData.Scan(app, tranId, b1)).Message);
        await PdaData.Scan(app, tranId, "CK02");
        // A barcode already in CK02, the chosen destination, is refused because it cannot equal
        // the destination stock.
        Assert.Contains("不能和调入仓库一致", (await PdaData.Scan(app, tranId, d.Barcode("5001", 5, null, "12", "CK02"))).Message);
        await PdaData.Scan(app, tranId, b1);
        // 20 + 25 = 45 of WL001.
        Assert.Equal(45, PdaData.Details(await PdaData.Scan(app, tranId, b2))["[WL001]螺丝"]);

        var submit = await app.PostAsync("pda/submit", new { tranId, key = PdaData.ApplyTransfer });
        Assert.True(submit.Ok, submit.ToString());
        var entry = ErpBill("STK_TransferDirect", submit)["FBillEntry"].Single();
        // One line carries all 45 from CK01 to CK02.
        Assert.Equal(("CK01", "CK02", 45m), ((string)entry["FSrcStockId"]["FNumber"], (string)entry["FDestStockId"]["FNumber"], (decimal)entry["FQty"]));
        // Locally both barcodes now lie in CK02 and are still in stock.
        Assert.All(new[] { b1, b2 }.Select(d.Find), r => Assert.Equal(("CK02", true), (r.StockNumber, r.IsInStock)));
    }

    [Fact]
    public async Task ATransferOutToAnotherOrganisationNeedsItsInOrganisation()
    {
        var d = new PdaData(app);
        var tranId = await PdaData.Open(app, "STK_TRANSFEROUT");
        // With the business type set to OverOrgTransfer, submit is refused until an in
        // organisation is picked.
        await app.PostAsync("pda/fieldModify", new { tranId, fieldDataKey = "ScanHead.TransferBizType", value = "OverOrgTransfer" });
        Assert.True((await PdaData.Scan(app, tranId, d.Barcode("5001", 8, null, "11", "CK01"))).Ok);
        Assert.Contains("调入组织不能为空", (await app.PostAsync("pda/submit", new { tranId, key = "STK_TRANSFEROUT" })).Message);

        // Organisation 2 is picked into ScanHead.InOrgName; the saved bill's FStockInOrgID has the
        // number 200.
        await PdaData.Select(app, "STK_TRANSFEROUT", tranId, "ORG_Organizations", "2", "ScanHead.InOrgName");
        var submit = await app.PostAsync("pda/submit", new { tranId, key = "STK_TRANSFEROUT" });
        Assert.True(submit.Ok, submit.ToString());
        Assert.Equal("200", (string)ErpBill("STK_TRANSFEROUT", submit)["FStockInOrgID"]["FNumber"]);
    }

    [Fact]
    public async Task LookupsAnswerFromTheErpForTheOrganisationAndFromTheStore()
    {
        var d = new PdaData(app);
        var created = await app.PostAsync("pda/create?key=" + Uri.EscapeDataString(PdaData.PoInStock));
        var tranId = (long)created.Result["tranId"];
        // Before any organisation is picked, the ERP stock lookup is refused with PdaK3Cloud1001.
        Assert.Contains("PdaK3Cloud1001", (await app.GetAsync("pda/lookupQuery", new { tranId, lookupKey = "BD_STOCK", lookupValue = "" })).Message);
        await PdaData.Select(app, PdaData.PoInStock, tranId, "ORG_Organizations", "1", "ScanHead.OrgName");
        var stocks = await app.GetAsync("pda/lookupQuery", new { tranId, lookupKey = "BD_STOCK", lookupValue = "" });
        // After organisation 1 is picked, the same lookup lists CK01 and CK02.
        Assert.Equal(["CK01", "CK02"], stocks.Result.AsArray().Select(r => (string)r["title"]));

        d.Db.Insertable(new BdMaterial { Number = "P8M1", Name = "垫片", UnitId = 1 }).ExecuteReturnSnowflakeId();
        d.Db.Insertable(new BdMaterial { Number = "P8M2", Name = "垫圈", UnitId = 1 }).ExecuteReturnSnowflakeId();
        // Local lookups search the database: the name of P8M1 matches, and P8M2, of another name,
        // is left out.
        var local = await app.GetAsync("pda/lookupQuery", new { tranId, lookupKey = "PdaLocalBdMaterialModel", lookupValue = "垫片" });
        Assert.Equal(["P8M1"], local.Result.AsArray().Select(r => (string)r["title"]));
        // An unknown lookup key is refused with that key named in the message.
        Assert.Contains("NOPE", (await app.GetAsync("pda/lookupQuery", new { tranId, lookupKey = "NOPE", lookupValue = "" })).Message);
    }

    [Fact]
    public async Task ALocalBarcodeRuleIsPickedByTheKeyItsLookupGives()
    {
        var d = new PdaData(app);
        var tranId = await PdaData.Open(app, PdaData.PoInStock);
        d.Db.Insertable(new SysCodeRule { Number = "P8R1", Name = "箱码规则", EntityName = "BarBarcode" }).ExecuteReturnSnowflakeId();
        var found = await app.GetAsync("pda/lookupQuery", new { tranId, lookupKey = "PdaLocalBarcodeRuleModel", lookupValue = "P8R1" });
        // The selection takes the key the lookup returned, not the rule number P8R1.
        var picked = await PdaData.Select(app, PdaData.PoInStock, tranId, "PdaLocalBarcodeRuleModel", (string)found.Result[0]["key"], "ScanHead.BarcodeRule");
        Assert.True(picked.Ok, picked.ToString());
    }

    [Fact]
    public async Task TheErpStockQueryFindsAMaterialByItsNumber()
    {
        _ = new PdaData(app);
        // Saves material WL001 into the shared ERP store with use organisation 1; the query below
        // finds it by the prefix 'WL00'.
        K3CloudStore.Shared.Save("BD_MATERIAL", JObject.FromObject(new { Model = new { FMATERIALID = 5001, FNumber = "WL001", FName = "螺丝", FUseOrgId = 1 } }));
        var tranId = (long)(await app.PostAsync("pdaModel/create?key=ProjPdaCloudInventoryQueryModel")).Result["tranId"];
        var found = await app.PostAsync("pdaModel/lookupQuery", new { key = "ProjPdaCloudInventoryQueryModel", tranId, lookupKey = "sources.Material", lookupValue = "WL00" });
        Assert.Equal(["WL001"], found.Result.AsArray().Select(r => (string)r["key"]));
    }

    [Fact]
    public async Task BarcodesAreBuiltForAMaterialPickedOnTheHandheld()
    {
        var d = new PdaData(app);
        // Unit and material rows with their tenant id set; the built barcode later takes this unit
        // from the material.
        var unitId = d.Db.Insertable(new BdUnit { Number = "P8U", Name = "个", TenantId = 1300000000001 }).ExecuteReturnSnowflakeId();
        var materialId = d.Db.Insertable(new BdMaterial { Number = "P8B1", Name = "垫片", UnitId = unitId, TenantId = 1300000000001 }).ExecuteReturnSnowflakeId();
        const string key = "PdaLocalBillBarMaterial";
        var tranId = (long)(await app.PostAsync("pdaModel/create?key=" + key)).Result["tranId"];
        // Field sends one selectFieldData call to this transaction.
        Task<Envelope> Field(string fieldKey, string fieldValue) => app.PostAsync("pdaModel/selectFieldData", new { key, tranId, fieldKey, fieldValue });

        // Searching 'P8B' lists the new material by its id.
        var sources = await Field("sources.number", "P8B");
        Assert.Equal([$"{materialId}"], sources.Result["sources"].AsArray().Select(r => (string)r["id"]));
        await Field("build", $"{materialId}");
        await Field("build.qty", "25");
        var code = "P8" + Guid.NewGuid().ToString("N")[..10];
        await Field("build.barcode", code);
        await Field("buildCount", "101");
        // A build count of 101 is refused with a message naming 100; a count of 1 then goes
        // through.
        Assert.Contains("100", (await app.PostAsync("pdaModel/submit", new { key, tranId, submitKey = "build" })).Message);
        await Field("buildCount", "1");
        var built = await app.PostAsync("pdaModel/submit", new { key, tranId, submitKey = "build" });
        Assert.True(built.Ok, built.ToString());

        var barcode = d.Db.Queryable<BdBarcode>().First(r => r.Barcode == code);
        // The built barcode carries the picked material, its unit, Qty 25 and FuncKey
        // BdMaterialModel.
        Assert.Equal((materialId, unitId, 25m, "BdMaterialModel"), (barcode.MaterialId, barcode.UnitId, barcode.Qty, barcode.FuncKey));
        var show = await app.GetAsync("pdaModel/show", new { key, tranId });
        // The show result lists the built barcode.
        Assert.Equal([code], show.Result["barcodes"].AsArray().Select(r => (string)r["title"]));
    }

    [Fact]
    public async Task OnlyElectricallyTestedGoodBarcodesGoIntoTheGoodsStock()
    {
        const string key = "ProjDcPRD_MO_PRD_INSTOCK(PRD_MO2INSTOCK)";
        var d = new PdaData(app);
        // Tested makes a barcode against order 4001 and sets its InspectionDataStatus; null, a
        // failed and a passed status cover the three cases below.
        string Tested(decimal qty, string status)
        {
            var code = d.Barcode("5001", qty, "4001");
            var barcode = d.Find(code);
            barcode.InspectionDataStatus = status;
            d.Db.Updateable(barcode).ExecuteCommand();
            return code;
        }
        var tranId = await PdaData.Open(app, key);
        await PdaData.Scan(app, tranId, "MO001");
        await PdaData.Scan(app, tranId, "CK02");
        // A barcode with no inspection status is refused as not electrically tested.
        Assert.Contains("条码未电测", (await PdaData.Scan(app, tranId, Tested(10, null))).Message);
        // A failed barcode is refused with a message naming the defective goods stock.
        Assert.Contains("不良品仓库", (await PdaData.Scan(app, tranId, Tested(10, "不合格"))).Message);
        var good = Tested(30, "合格");
        // Only the passed barcode's 30 is counted.
        Assert.Equal(30, PdaData.Details(await PdaData.Scan(app, tranId, good))["[WL001]螺丝"]);

        var submit = await app.PostAsync("pda/submit", new { tranId, key });
        // The returned bill number starts with PRD_INSTOCK.
        Assert.StartsWith("PRD_INSTOCK", (string)submit.Result["billNo"]);
        Assert.Equal(("CK02", true), (d.Find(good).StockNumber, d.Find(good).IsInStock));
    }

    [Fact]
    public async Task APackageBoundToACustomerBoxCodeIsDelivered()
    {
        const string key = "SAL_DELIVERYNOTICE_SAL_OUTSTOCK(DeliveryNotice-OutStock)Galvorio";
        var d = new PdaData(app);
        var codes = new[] { d.Barcode("5001", 10, null, "11", "CK01"), d.Barcode("5001", 8, null, "11", "CK01") };
        var box = "P8X" + Guid.NewGuid().ToString("N")[..8];
        var packageId = d.Db.Insertable(new BarPackage { PackageBarcode = box, FMapNumber = "HW-01", ParentPackageIds = "[0]," }).ExecuteReturnSnowflakeId();
        // Binds 10 + 8 of WL001 to the package whose customer code in FMapNumber is HW-01.
        Assert.True((await app.PostAsync("barPackage/bindBarcode", new { packageId, barcodeIds = codes.Select(c => d.Find(c).Id) })).Ok);
        var created = await app.PostAsync("pda/create?key=" + Uri.EscapeDataString(key));
        var tranId = (long)created.Result["tranId"];

        // The organisation comes from the delivery notice; the box first answers with its package (P803), then takes the customer's code.
        Assert.Equal(["FHTZ001"], (await PdaData.Scan(app, tranId, "FHTZ001")).Result["sourceBill"].AsArray().Select(r => (string)r));
        Assert.Equal(803, (int)(await PdaData.Scan(app, tranId, box)).Extras["code"]);
        // Customer joins six fields with the '\x1D' character, the material in the last one.
        string Customer(string material) => string.Join('\x1D', "A", "B", "C", "D", "E", material);
        // Sends the box code and a customer code joined by '||', with isRepeat set.
        Task<Envelope> Bind(string material) => app.PostAsync("pda/scanBarcode", new { tranId, barcode = $"{box}||{Customer(material)}", isRepeat = true });
        // A customer material of XX-99 does not match the package's HW-01 and is refused.
        Assert.Contains("物料不一致", (await Bind("XX-99")).Message);
        // '1P HW-01' is accepted and adds the box's 10 + 8 = 18 of WL001.
        Assert.Equal(18, PdaData.Details(await Bind("1P HW-01"))["[WL001]螺丝"]);
        // The same box bound a second time is refused as already scanned.
        Assert.Contains("已扫描箱码", (await Bind("1P HW-01")).Message);

        Assert.True((await app.PostAsync("pda/submit", new { tranId, key })).Ok);
        // Submit writes the full customer code to GalvorioPackageNo.
        Assert.Equal(Customer("1P HW-01"), d.Db.Queryable<BarPackage>().First(r => r.Id == packageId).GalvorioPackageNo);
        // Both barcodes leave stock.
        Assert.All(codes.Select(d.Find), r => Assert.False(r.IsInStock));
    }

    [Fact]
    public async Task ReceivedBarcodesGoIntoTheStockOfTheReceiptLine()
    {
        const string key = "PUR_ReceiveBill_STK_InStock(PUR_ReceiveBill-STK_InStock)";
        var d = new PdaData(app);
        // Two barcodes of 20 and 25 made against source 11001.
        var codes = new[] { d.Barcode("5001", 20, "11001"), d.Barcode("5001", 25, "11001") };
        var tranId = await PdaData.Open(app, key);
        await PdaData.Scan(app, tranId, codes[0]);
        // 20 + 25 = 45.
        Assert.Equal(45, PdaData.Details(await PdaData.Scan(app, tranId, codes[1]))["[WL001]螺丝"]);
        var submit = await app.PostAsync("pda/submit", new { tranId, key });
        // No stock was scanned, so the stock comes from the receipt line, CK01.
        Assert.Equal("CK01", (string)ErpBill("STK_InStock", submit)["FInStockEntry"].Single()["FStockId"]["FNumber"]);
        // Locally both barcodes now lie in CK01 and are in stock.
        Assert.All(codes.Select(d.Find), r => Assert.Equal(("CK01", true), (r.StockNumber, r.IsInStock)));
    }

    [Fact]
    public async Task ADeletedLineLeavesTheBillWithItsBarcodesAndSourceLine()
    {
        var d = new PdaData(app);
        var tranId = await PdaData.Open(app, PdaData.PoInStock);
        // Order 1001 is selected, and CK02 is scanned as the stock.
        await PdaData.Select(app, PdaData.PoInStock, tranId, "SourceInfo", "1001", "SourceInfo");
        await PdaData.Scan(app, tranId, "CK02");
        await PdaData.Scan(app, tranId, d.Barcode("5001", 30, "1001"));
        var show = await PdaData.Scan(app, tranId, d.Barcode("5002", 20, "1001"));
        var nut = show.Result["destData"]["details"].AsArray().Single(r => (string)r["title"] == "[WL002]螺母");
        // Deleting the WL002 line also drops its barcode, leaving one.
        var deleted = await app.PostAsync("pda/deleteDetail", new { tranId, detailId = (string)nut["detailId"] });
        Assert.Equal(new Dictionary<string, decimal> { ["[WL001]螺丝"] = 30 }, PdaData.Details(deleted));
        Assert.Single(deleted.Result["barcodes"].AsArray());
        // An unknown detailId is refused with Pda1029.
        Assert.Contains("Pda1029", (await app.PostAsync("pda/deleteDetail", new { tranId, detailId = "1" })).Message);

        var submit = await app.PostAsync("pda/submit", new { tranId, key = PdaData.PoInStock });
        // Only WL001 reaches the bill.
        Assert.Equal(["WL001"], ErpBill("STK_InStock", submit)["FInStockEntry"].Select(e => (string)e["FMaterialId"]["FNumber"]));
    }

    [Fact]
    public async Task AFeedWithNoStockChosenIssuesFromTheBarcodesOwnStock()
    {
        const string key = "PRD_PPBOM_PRD_FeedMtrl(PRD_PPBOM2FEEDMTRL)";
        var d = new PdaData(app);
        var code = d.Barcode("5001", 12, null, "12", "CK02");
        var tranId = await PdaData.Open(app, key);
        await PdaData.Scan(app, tranId, "PPBOM001");
        await PdaData.Scan(app, tranId, code);
        var submit = await app.PostAsync("pda/submit", new { tranId, key });
        // The material list line names CK01; the barcode lies in CK02.
        Assert.Equal("CK02", (string)ErpBill("PRD_FeedMtrl", submit)["FEntity"].Single()["FStockId"]["FNumber"]);
    }

    [Fact]
    public async Task ATransferInWithNoStockChosenReceivesIntoTheTransferOutsDestinationStock()
    {
        const string key = "STK_TRANSFEROUT_STK_TRANSFERIN(STK_TRANSFEROUT-STK_TRANSFERIN)";
        var d = new PdaData(app);
        var code = d.Barcode("5001", 12, null, "11", "CK01");
        var tranId = await PdaData.Open(app, key);
        await PdaData.Scan(app, tranId, "DBCK001");
        await PdaData.Scan(app, tranId, code);
        var submit = await app.PostAsync("pda/submit", new { tranId, key });
        // The transfer-out line goes CK01 -> CK02; the barcode lies in CK01.
        Assert.Equal("CK02", (string)ErpBill("STK_TRANSFERIN", submit)["FSTKTRSINENTRY"].Single()["FDestStockID"]["FNumber"]);
        // Locally the barcode also moves to CK02.
        Assert.Equal("CK02", d.Find(code).StockNumber);
    }

    [Fact]
    public async Task AnInspectionIsSavedUnderTheOrganisationPickedOnTheHandheld()
    {
        const string key = "PUR_ReceiveBill_QM_InspectBill(QM_PURReceive2Inspect)";
        var d = new PdaData(app);
        var tranId = await PdaData.Open(app, key);
        await PdaData.Scan(app, tranId, "SLD001");
        await PdaData.Scan(app, tranId, d.Barcode("5001", 20, "11001"));
        // Organisation 2 is picked after the scans, before submit.
        await PdaData.Select(app, key, tranId, "ORG_Organizations", "2", "ScanHead.OrgName");
        Assert.True((await app.PostAsync("pda/submit", new { tranId, key })).Ok);

        // The API call logs of this transaction in Id order, kept to organisation switches and
        // saves.
        var calls = d.Db.Queryable<ErpCloudApiCallLog>().Where(r => r.RelateTranId == tranId).OrderBy(r => r.Id).ToList()
            .Where(r => r.ActionName is "WebApiSwitchOrg" or "WebApiSave").ToList();
        // The switch comes before the save, and it names organisation number 200.
        Assert.Equal(["WebApiSwitchOrg", "WebApiSave"], calls.Select(r => r.ActionName));
        Assert.Contains("\"OrgNumber\":\"200\"", calls[0].Content);
    }
}
