/*
 * Tests for the handheld (pda) endpoints, driven through the app fixture. Each test builds a
 * transaction with a bill key, picks or looks up a source bill, scans barcodes and posts
 * `pda/submit`. It then checks the ERP bill read back from `K3CloudStore.Shared`, or the rows
 * saved in the local database. The order is fixed: create or open the transaction, then choose the
 * source, then scan, then submit. The Kis class seeds its SQLite file before any transaction is
 * created.
 */
using Kingdee.CDP.WebApi.SDK.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Pda.Erp;
using Lanvirex.Core.Enum;
using Lanvirex.Tests.ErpAdapter;
using Lanvirex.Tests.Handheld;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lanvirex.Tests.HandheldBills;

/// <summary>Source bills on the handheld: picked by number, returned, issued out of stock, and the rework screen's material list.</summary>
public class PdaSourceBillTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// Reads one ERP bill by number through the shared store's `View` and unwraps the nested
    /// `Result` node, so callers index bill fields such as `FDocumentStatus` directly.
    /// </summary>
    private static JToken ErpBill(string formId, string billNo) =>
        K3CloudStore.Shared.View(formId, new JObject { ["Number"] = billNo })["Result"]["Result"];

    /// <summary>Picks the source bill, scans the barcode, submits; the saved and audited ERP bill's one entry.</summary>
    private async Task<JToken> SubmitFromSource(string key, long tranId, string sourceId, string code, string formId)
    {
        // The source must be selected before the barcode scan, and every step asserts `Ok`, so a
        // failure points at the step that broke.
        Assert.True((await PdaData.Select(app, key, tranId, "SourceInfo", sourceId, "SourceInfo")).Ok);
        Assert.True((await PdaData.Scan(app, tranId, code)).Ok);
        var submit = await app.PostAsync("pda/submit", new { tranId, key });
        Assert.True(submit.Ok, submit.ToString());
        // The ERP bill number is only known from the submit response, so the read-back depends on
        // it.
        var bill = ErpBill(formId, (string)submit.Result["billNo"]);
        // The bill is only accepted in status "C".
        Assert.Equal("C", (string)bill["FDocumentStatus"]);
        // `Single` throws unless the saved bill has exactly one entry, so this helper only fits
        // one-barcode scenarios.
        return bill["FENTITY"].Single();
    }

    [Fact]
    public async Task AReceiptIsPickedByItsNumberBeforeAnOrganisationIsChosen()
    {
        const string key = "PUR_ReceiveBill_STK_InStock(PUR_ReceiveBill-STK_InStock)";
        _ = new PdaData(app);
        // The transaction is created directly rather than through `PdaData.Open`, so no
        // organisation is set. The key holds parentheses and must be escaped for the query string.
        var tranId = (long)(await app.PostAsync("pda/create?key=" + Uri.EscapeDataString(key))).Result["tranId"];
        // The partial value "SLD" is enough to find the receipt SLD001 by its number.
        var found = await app.GetAsync("pda/lookupQuery", new { tranId, lookupKey = "SourceInfo", lookupValue = "SLD" });
        Assert.Equal(("SLD001", "2024-05-03"), ((string)found.Result[0]["title"], (string)found.Result[0]["subTitle"]));

        // Scanning the bill number itself picks the source bill and fills the head's organisation
        // from it.
        var scanned = await PdaData.Scan(app, tranId, "SLD001");
        Assert.True(scanned.Ok, scanned.ToString());
        Assert.Equal(["SLD001"], scanned.Result["sourceBill"].AsArray().Select(r => (string)r));
        Assert.Equal("总公司", (string)scanned.Result["destData"]["head"]["orgName"]);
    }

    [Fact]
    public async Task ReceivedBarcodesNotYetInStockAreReturnedFromTheReceipt()
    {
        const string key = "PUR_ReceiveBill_PUR_MRB(PUR_ReceiveBill-PUR_MRB)";
        var d = new PdaData(app);
        var tranId = await PdaData.Open(app, key);
        // The receipt number is scanned first, so the barcode that follows counts against that
        // receipt.
        await PdaData.Scan(app, tranId, "SLD001");
        var scanned = await PdaData.Scan(app, tranId, d.Barcode("5001", 20, "11001"));
        // `Details` maps each line's material title to its quantity, and the full barcode quantity
        // of 20 is expected there.
        Assert.Equal(20, PdaData.Details(scanned)["[WL001]螺丝"]);
        Assert.True((await app.PostAsync("pda/submit", new { tranId, key })).Ok);
    }

    [Fact]
    public async Task AMiscDeliveryFromAnApplyTakesItsBarcodesOutOfStock()
    {
        const string key = "STK_OutStockApply_STK_MisDelivery(STK_OutStockApplyToSTK_MisDelivery)";
        var d = new PdaData(app);
        var codes = new[] { d.Barcode("5001", 15, null, "11", "CK01"), d.Barcode("5002", 9, null, "11", "CK01") };
        var tranId = await PdaData.Open(app, key);
        // The apply number and "CK01" are scanned before any barcode; the later barcodes come
        // after both.
        await PdaData.Scan(app, tranId, "CKSQ001");
        await PdaData.Scan(app, tranId, "CK01");
        await PdaData.Scan(app, tranId, codes[0]);
        // After the second barcode, both materials sit on their own lines: 15 and 9.
        Assert.Equal(new Dictionary<string, decimal> { ["[WL001]螺丝"] = 15, ["[WL002]螺母"] = 9 }, PdaData.Details(await PdaData.Scan(app, tranId, codes[1])));

        var submit = await app.PostAsync("pda/submit", new { tranId, key });
        Assert.Equal("C", (string)ErpBill("STK_MisDelivery", (string)submit.Result["billNo"])["FDocumentStatus"]);
        // Once submitted, each scanned barcode is looked up again and none of them may still be in
        // stock.
        Assert.All(codes.Select(d.Find), r => Assert.False(r.IsInStock));
    }

    [Fact]
    public async Task ReworkFeedsTheLabelsOfTheWorkCardsOrderAndRecordsTheRework()
    {
        var d = new PdaData(app);
        // The fixture's database is shared by the class, so the code rule is inserted only when it
        // is missing. It has one serial element of length 4.
        if (!d.Db.Queryable<SysCodeRule>().Any(u => u.Number == "ProjReWorkNumber"))
        {
            var rule = new SysCodeRule { Id = Yitter.IdGenerator.YitIdHelper.NextId(), Number = "ProjReWorkNumber", Name = "返工牌号" };
            d.Db.Insertable(rule).ExecuteCommand();
            d.Db.Insertable(new SysCodeRuleEntry { Id = rule.Id, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 1, ElementType = ElementType.Serial, Length = 4 }).ExecuteCommand();
        }
        // The card number is made unique per run, so the `First` lookup after submit finds this
        // run's rework row.
        var card = "WC" + Guid.NewGuid().ToString("N")[..8];
        // The card barcode carries the order MO001 as its source bill number, which the rework
        // record is expected to take over.
        d.Db.Insertable(new BarBarcode { Barcode = card, SourceBillNo = "MO001", Qty = 1 }).ExecuteCommand();
        var label = d.Barcode("5001", 10, null, "11", "CK01");

        var pda = new PdaModelClient(app, "PdaProjReWorkModel");
        await pda.Open();
        // Setting the operation number answers with the header cells, where the handle mode is
        // expected as "返工".
        var header = (await pda.Field("sources.OperNo", "OP-7")).Result["sourceCells"];
        Assert.Equal(("返工", "OP-7"), ((string)header["handleMode"], (string)header["operNo"]));
        var scanned = await pda.Field("SourceBill", card);
        Assert.True(scanned.Ok, scanned.ToString());
        Assert.Equal(["[WL001]螺丝"], scanned.Result["details"].AsArray().Select(r => (string)r["title"]));
        // The barcode field takes a JSON object with barcode and quantity. `$$` keeps the single
        // braces literal, so only `{{label}}` is interpolated. Six of the label's 10 are entered.
        var entered = await pda.Field("Barcode", $$"""{"Barcode":"{{label}}","Qty":6}""");
        Assert.Equal("6", (string)entered.Result["details"][0]["value"]);

        await pda.Submit();
        var rework = d.Db.Queryable<ProjReWork>().First(r => r.ReWorkCardNo == card);
        Assert.Equal(("MO001", "OP-7", label), (rework.MoBillNo, rework.OperNo, rework.Barcode));
        // The feed bill's number is found through the save log of this transaction's id.
        var feed = ErpBill("PRD_FeedMtrl", d.Db.Queryable<PdaSaveBillLog>().First(r => r.TranId == pda.TranId).TargetBillNo);
        Assert.Equal("C", (string)feed["FDocumentStatus"]);
        Assert.Equal(6m, (decimal)feed["FEntity"].Single()["FActualQty"]);
    }

    [Fact]
    public async Task AnOperationOfThePlanIsReported()
    {
        // The key's parenthesised part names the conversion from operation plan to operation
        // report.
        const string key = "SFC_OperationPlanning_SFC_OperationReport(SFC_OPRTPLAN2OPTRRPT)";
        var d = new PdaData(app);
        var tranId = await PdaData.Open(app, key);
        var found = await app.GetAsync("pda/lookupQuery", new { tranId, lookupKey = "SourceInfo", lookupValue = "GXJH" });
        Assert.Equal(["GXJH001"], found.Result.AsArray().Select(r => (string)r["title"]));
        // Source 9001 is selected and 20 are scanned. The entry must link back to source entry
        // 9101.
        var entry = await SubmitFromSource(key, tranId, "9001", d.Barcode("5001", 20), "SFC_OperationReport");
        // Operation 10 has 40 left to report.
        Assert.Equal(("10", 20m, "9101"), ((string)entry["FOperNumber"], (decimal)entry["FQuaQty"], (string)entry["FENTITY_Link"][0]["FENTITY_Link_FSId"]));
    }

    [Fact]
    public async Task AnOperationReportIsPutInStock()
    {
        const string key = "SFC_OperationReport_PRD_INSTOCK(SFC_OPTRPT2INSTOCK)";
        var d = new PdaData(app);
        var tranId = await PdaData.Open(app, key);
        // The receipt line is expected to carry stock "CK02" and to link back to source entry
        // 9601.
        var entry = await SubmitFromSource(key, tranId, "9501", d.Barcode("5001", 20), "PRD_INSTOCK");
        // The scanned 20 is both the must and the real (received) quantity of the receipt line.
        Assert.Equal(("CK02", 20m, 20m, "9601"), ((string)entry["FStockId"]["FNumber"], (decimal)entry["FMustQty"], (decimal?)entry["FRealQty"], (string)entry["FENTITY_Link"][0]["FENTITY_Link_FSId"]));
    }

    [Fact]
    public async Task TheCheckedPickTakesTheMaterialListWithItsOrder()
    {
        const string key = "ProjDcPdaCloudPrdPpbom_PrdPickMtrlBillModel";
        var d = new PdaData(app);
        var tranId = await PdaData.Open(app, key);
        // Looking up "MO001" finds the material list PPBOM001, with its order number shown as the
        // subtitle.
        var found = await app.GetAsync("pda/lookupQuery", new { tranId, lookupKey = "SourceInfo", lookupValue = "MO001" });
        Assert.Equal(("PPBOM001", "MO001"), ((string)found.Result[0]["title"], (string)found.Result[0]["subTitle"]));
        // The scan checks the order's moulds and operators, read through the material list's FMoId.
        var entry = await SubmitFromSource(key, tranId, "3001", d.Barcode("5001", 5, null, "11", "CK01"), "PRD_PickMtrl");
        // The picked quantity equals the barcode's 5, and the entry links back to source entry
        // 3101.
        Assert.Equal((5m, "3101"), ((decimal)entry["FActualQty"], (string)entry["FENTITY_Link"][0]["FENTITY_Link_FSId"]));
    }
}

/// <summary>The Kis outsourcing issue's source bills, read from a K3 WISE database (SQLite file).</summary>
public class PdaKisSourceBillTests(K3WiseAppFactory app) : IClassFixture<K3WiseAppFactory>
{
    [Fact]
    public async Task OutsourcingOrdersAreThoseBilledInTheGroupOfTheUsersErpUser()
    {
        // The signed-in user has no ERP user of its own: it is the ERP setting's default, administrator (16001), grouped
        // with clerk 600, who made PP002 of WW002; clerk 500, who made PP001 of WW001, is grouped with user 16434.
        using (var db = new SqliteConnection($"DataSource={app.K3WiseFile};Pooling=false"))
        {
            // `Pooling=false` lets the file close when the connection is disposed, before the app
            // reads the same file.
            db.Open();
            using var command = db.CreateCommand();
            // Adds the columns and tables the lookup reads, then seeds two subcontract orders,
            // WW001 and WW002. Each has one material list, made by a different biller.
            command.CommandText = """
                ALTER TABLE t_ICItem ADD FProductUnitID; ALTER TABLE t_ICItem ADD FUseState; ALTER TABLE t_MeasureUnit ADD FItemID; UPDATE t_MeasureUnit SET FItemID = FMeasureUnitID;
                CREATE TABLE ICSubContract (FInterID, FBillNo, FDate, FClassTypeID INTEGER, FStatus, FCancellation, FInvStyle, FSupplyID);
                CREATE TABLE ICSubContractEntry (FInterID, FEntryID, FDetailId, FMrpClosed);
                CREATE TABLE PPBOM (FInterID, FBillNo, FType, FICMOInterID, FOrderEntryID, FItemID, FUnitID, FBillerID, FCheckerID, FHeadSelfY0244, FStatus);
                CREATE TABLE PPBOMEntry (FInterID, FEntryID, FItemID, FUnitID, FStockID, FMaterielType, FSPID, FBackFlush, FBomInterID, FAuxQtyMust, FAuxStockQty, FQtyMust);
                CREATE TABLE t_Group (FGroupID, FUserID); CREATE TABLE t_SubMessage (FInterID, FID, FTypeID); CREATE TABLE icbom (FInterID); CREATE TABLE t_Item (FItemID);
                INSERT INTO t_User (FUserID, FName) VALUES (16434, 'kis'), (16001, 'administrator'), (500, 'clerkA'), (600, 'clerkB');
                INSERT INTO t_Group VALUES (1, 16434), (1, 500), (2, 16001), (2, 600);
                INSERT INTO t_SubMessage VALUES (1001, 'N', 244);
                INSERT INTO ICSubContract VALUES (1, 'WW001', '2026-12-01', 1007105, 1, 0, 0, 0), (2, 'WW002', '2026-12-02', 1007105, 1, 0, 0, 0);
                INSERT INTO ICSubContractEntry VALUES (1, 1, 11, 0), (2, 1, 21, 0);
                INSERT INTO PPBOM VALUES (101, 'PP001', 1067, 1, 1, 1, 10, 500, 0, 0, 1), (102, 'PP002', 1067, 2, 1, 1, 10, 600, 0, 0, 1);
                INSERT INTO PPBOMEntry VALUES (101, 1, 2, 10, 0, 371, 0, 1001, 0, 5, 0, 5), (102, 1, 2, 10, 0, 371, 0, 1001, 0, 7, 0, 7);
                """;
            // All statements run as one batch, so any failing statement stops the test before the
            // app is used.
            command.ExecuteNonQuery();
        }
        var tranId = (long)(await app.PostAsync("pda/create?key=Kis_1007105_28")).Result["tranId"];
        // "WW" matches both order numbers, so any narrowing comes from the user-group filter, not
        // the text.
        var found = await app.GetAsync("pda/lookupQuery", new { tranId, lookupKey = "SourceInfo", lookupValue = "WW" });
        // Titles join the order number with its material list in brackets. Only WW002 is expected.
        Assert.Equal(["WW002[PP002]"], found.Result.AsArray().Select(r => (string)r["title"]));
    }
}
