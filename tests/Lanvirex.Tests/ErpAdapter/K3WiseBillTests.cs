/*
 * Tests the K3 WISE bar models against a K3 WISE database held in a SQLite file. K3WiseAppFactory
 * builds the file once per fixture in its constructor. It creates one table per Schema line and
 * seeds two bills per tran type, then items, a unit, a stock, its places and inventory.
 * ConfigureWebHost points the app's ErpSetting at the file, and the file is deleted after the host
 * is disposed. K3WiseBillTests lists and filters rows through billPage and makes barcodes through
 * MakeBarcodes, which numbers and builds them; it then checks the made quantity, the barcode
 * listing and a PDF printed for a stock location.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Lanvirex.Tests.ErpAdapter;

/// <summary>The program reading a K3 WISE database made as a SQLite file (ErpSetting:K3WiseConnectionString, K3WiseDbType Sqlite).</summary>
public class K3WiseAppFactory : AppFactory
{
    /// <summary>
    /// A unique name per factory instance, so two fixtures never share one database file.
    /// </summary>
    public string K3WiseFile { get; } = Path.Combine(Path.GetTempPath(), $"k3wise-{Guid.NewGuid():N}.db");

    /// <summary>The tables and columns that the bar model queries read: table, then its columns.</summary>
    private const string Schema = """
        ICInventory FAuxPropID FBatchNo FItemID FKFDate FKFPeriod FQty FStockID FStockPlaceID
        ICMO FAuxQty FAuxQtyFinish FBillNo FCheckDate FGMPBatchNo FInterID FItemID FStatus FTranType FUnitID FWorkShop
        ICMORpt FBillerID FBillNo FCheckDate FDate FInterID FStatus FTranType FWorkShop
        ICMORptEntry FAuxQtyFinish FAuxQtyPass FAuxQtyStock FEntryID FGMPBatchNo FICMORptInterID FInterID FItemID FSourceBillNo FSourceEntryID FSourceInterId FSourceTranType FTeamID FUnitID FWorkerID
        ICStockBill FBillerID FBillNo FCancellation FCheckDate FCheckerID FDate FDeptID FEmpID FExplanation FFManagerID FInterID FManagerID FPOOrdBillNo FPosterID FROB FSManagerID FStatus FSupplyID FTranType
        ICStockBillEntry FAuxCommitQty FAuxPropID FAuxQty FAuxQtyMust FBatchNo FClientEntryID FClientOrderNo FCommitQty FContractBillNo FContractEntryID FContractInterID FDCSPID FDCStockID FEntryID FInterID FItemID FKFDate FKFPeriod FMapName FMapNumber FNote FPeriodDate FQty FQtyMust FSecCoefficient FSecCommitQty FSecQty FSecQtyMust FSnListID FSourceBillNo FSourceEntryID FSourceInterId FSourceTranType FUnitID
        POInStock FBillerID FBillNo FCancellation FCheckDate FCheckerID FDate FDeptID FEmpID FExplanation FFManagerID FInterID FRelateBrID FStatus FSupplyID FTranType
        POInStockEntry FAuxPropID FAuxQty FBatchNo FDCSPID FEntryID FInterID FItemID FKFDate FKFPeriod FMapName FMapNumber FNote FPeriodDate FQty FSourceBillNo FStockID FUnitID
        POOrder FBillerID FBillNo FCancellation FCheckDate FCheckerID FDate FDeptID FEmpID FExplanation FInterID FMangerID FRelateBrID FStatus FSupplyID FTranType
        POOrderEntry FAuxCommitQty FAuxPropID FAuxQty FCommitQty FEntryID FInterID FItemID FMapName FMapNumber FNote FQty FSecCoefficient FSecCommitQty FSecQty FSourceBillNo FSourceEntryID FSourceInterId FSourceTranType FUnitID
        SEOrder FBillNo FCustID FDate FInterID FStatus FTranType
        SEOrderEntry FAuxPropID FAuxQty FBatchNo FEntryID FInterID FItemID FMapName FMapNumber FSourceBillNo FUnitID
        SEOutStock FBillNo FCustID FDate FInterID FTranType
        SEOutStockEntry FAuxPropID FAuxQty FBatchNo FEntryID FInterID FItemID FMapName FMapNumber FSourceBillNo FStockID FUnitID
        t_AuxItem FItemClassID FItemID FName FNumber
        t_Department FItemID FName FNumber
        t_Emp FItemID FName FNumber
        t_ICItem FAlias FAuxClassID FBatchManager FDefaultLoc FDeleted FErpClsID FFullName FGrossWeight FHelpCode FISKFPeriod FIsSnManage FItemID FKFPeriod FModel FName FNetWeight FNumber FShortNumber FSPID FUnitGroupID FUnitID
        t_MeasureUnit FCoefficient FMeasureUnitID FName FNumber FUnitGroupID
        t_Organization FItemID FName FNumber
        t_SonCompany FItemID FName FNumber
        t_Stock FDeleted FItemID FName FNumber FSPGroupID
        t_StockPlace FDeleted FName FNumber FSPGroupID FSPID
        t_Supplier FItemID FName FNumber
        t_User FName FUserID
        """;

    /// <summary>Each bill (tran type: head, entry) holds bill A{type} (line of 100 of WL01) and B{type} (line of 5 of WL02).</summary>
    private static readonly (int Type, string Head, string Entry)[] Bills =
        [(1, "ICStockBill", "ICStockBillEntry"), (551, "ICMORpt", "ICMORptEntry"), (71, "POOrder", "POOrderEntry"), (72, "POInStock", "POInStockEntry"),
         (73, "POInStock", "POInStockEntry"), (81, "SEOrder", "SEOrderEntry"), (82, "SEOutStock", "SEOutStockEntry"), (83, "SEOutStock", "SEOutStockEntry")];

    /// <summary>
    /// Runs once per fixture, before the host starts, so the file is complete before the app reads
    /// it.
    /// </summary>
    public K3WiseAppFactory()
    {
        // Each Schema line becomes a table named by its first word with the remaining words as
        // untyped columns, which SQLite allows. For example, the line t_User FName FUserID gives
        // CREATE TABLE t_User (FName,FUserID);.
        var sql = string.Concat(Schema.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(u => u.Split(' ')).Select(u => $"CREATE TABLE {u[0]} ({string.Join(",", u.Skip(1))});"));
        // Each tran type gets bill A{type} with FInterID type and the earlier date, and bill
        // B{type} with FInterID type+1000 and the later date. Types 72 and 73 share POInStock, and
        // 82 and 83 share SEOutStock; those rows are told apart by FTranType.
        foreach (var (type, head, entry) in Bills)
        {
            // SEOutStock has no FStatus column in Schema, so its heads leave status out; every
            // other head gets FStatus 1.
            var status = head == "SEOutStock" ? "" : ", FStatus";
            // ICMORptEntry has no FAuxQty column, so tran type 551 puts the line quantity in
            // FAuxQtyPass.
            var qty = type == 551 ? "FAuxQtyPass" : "FAuxQty";
            // For type 71 this inserts POOrder heads (71, 'A71') and (1071, 'B71'), then
            // POOrderEntry lines for 100 of item 1 and 5 of item 2, both in unit 10 and with entry
            // id 1.
            sql += $"INSERT INTO {head} (FInterID, FBillNo, FTranType, FDate{status}) VALUES ({type}, 'A{type}', {type}, '2026-12-01'{(status == "" ? "" : ", 1")}), ({type + 1000}, 'B{type}', {type}, '2026-12-20'{(status == "" ? "" : ", 1")});"
                   + $"INSERT INTO {entry} (FInterID, FEntryID, FItemID, FUnitID, {qty}) VALUES ({type}, 1, 1, 10, 100), ({type + 1000}, 1, 2, 10, 5);";
        }
        // ICMO has no entry table, so orders A85 (100 of WL01) and B85 (5 of WL02) carry their
        // item and quantity in the head and are dated by FCheckDate. The rest seeds items WL01 and
        // WL02 in unit 10 (Pcs) on stock 100 (CK01) with places 1001 and 1002, and inventory of
        // 100 and 5 in those places.
        sql += """
            INSERT INTO ICMO (FInterID, FBillNo, FTranType, FStatus, FCheckDate, FItemID, FUnitID, FAuxQty, FAuxQtyFinish) VALUES (85, 'A85', 85, 1, '2026-12-01', 1, 10, 100, 0), (1085, 'B85', 85, 1, '2026-12-20', 2, 10, 5, 0);
            INSERT INTO t_ICItem (FItemID, FNumber, FName, FUnitID, FDefaultLoc, FSPID, FDeleted) VALUES (1, 'WL01', '螺丝', 10, 100, 1001, 0), (2, 'WL02', '垫片', 10, 100, 1002, 0);
            INSERT INTO t_MeasureUnit (FMeasureUnitID, FNumber, FName) VALUES (10, 'Pcs', '个');
            INSERT INTO t_Stock (FItemID, FNumber, FName, FSPGroupID, FDeleted) VALUES (100, 'CK01', '原料仓', 1, 0);
            INSERT INTO t_StockPlace (FSPID, FNumber, FName, FSPGroupID, FDeleted) VALUES (1001, 'A01', 'A区01', 1, 0), (1002, 'A02', 'A区02', 1, 0);
            INSERT INTO ICInventory (FItemID, FStockID, FStockPlaceID, FBatchNo, FQty) VALUES (1, 100, 1001, '', 100), (2, 100, 1002, '', 5);
            """;
        // Pooling=false makes disposing this seeding connection close the file instead of keeping
        // it in the pool.
        using var db = new SqliteConnection($"DataSource={K3WiseFile};Pooling=false");
        db.Open();
        using var command = db.CreateCommand();
        command.CommandText = sql;
        // The whole script of many statements runs as a single command.
        command.ExecuteNonQuery();
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        base.ConfigureWebHost(builder);
        // Gives the app the file as its K3 WISE connection and Sqlite as its database type; the
        // base factory sets neither.
        builder.UseSetting("ErpSetting:K3WiseConnectionString", $"DataSource={K3WiseFile}");
        builder.UseSetting("ErpSetting:K3WiseDbType", "Sqlite");
    }

    protected override void Dispose(bool disposing)
    {
        // The app is stopped before its database file is removed.
        base.Dispose(disposing);
        File.Delete(K3WiseFile);
    }
}

/// <summary>The K3 WISE bar models on the SQLite K3 WISE file: list and filter the rows, make barcodes of a chosen one.</summary>
public class K3WiseBillTests(K3WiseAppFactory app) : IClassFixture<K3WiseAppFactory>
{
    /// <summary>
    /// Sends an action to the bar model named by modelKey.
    /// </summary>
    private Task<Envelope> Bar(string action, string modelKey, object body) => app.PostAsync($"barModel/{action}?modelKey={modelKey}", body);

    /// <summary>
    /// A conditions list holding one Like condition on the given field, in the shape page requests
    /// take.
    /// </summary>
    private static object Like(string field, string value) => new[] { new { fieldName = field, op = "Like", value } };

    /// <summary>Builds the new barcodes of a line, numbered by hand, and returns their quantities.</summary>
    private async Task<decimal[]> MakeBarcodes(string modelKey, object newBarcode)
    {
        var made = await Bar("newBarcode", modelKey, newBarcode);
        Assert.True(made.Ok, made.ToString());
        var barcodes = made.Result.AsArray();
        // Texts of the form {modelKey}-{i}, unique across the theory cases because each case uses
        // its own model key.
        for (var i = 0; i < barcodes.Count; i++) barcodes[i]["barcode"] = $"{modelKey}-{i}";
        var built = await Bar("build", modelKey, new { barcodes = barcodes.ToJsonString() });
        Assert.True(built.Ok, built.ToString());
        // Quantities as proposed, in proposal order.
        return barcodes.Select(u => (decimal)u["qty"]).ToArray();
    }

    /// <summary>
    /// Each model key ends in the tran type, which is also the FInterID of bill A.
    /// </summary>
    [Theory]
    [InlineData("K3WiseBill1", 1)]
    [InlineData("K3WiseBill551", 551)]
    [InlineData("K3WiseBill71", 71)]
    [InlineData("K3WiseBill72", 72)]
    [InlineData("K3WiseBill73", 73)]
    [InlineData("K3WiseBill81", 81)]
    [InlineData("K3WiseBill82", 82)]
    [InlineData("K3WiseBill83", 83)]
    [InlineData("K3WiseBill85", 85)]
    public async Task BillLinesAreListedFilteredAndMadeIntoBarcodes(string modelKey, int id)
    {
        var page = await Bar("billPage", modelKey, new { page = 1, pageSize = 10 });
        Assert.True(page.Ok, page.ToString());
        // Both bills are listed, with B (the later one) before A.
        Assert.Equal(["B" + id, "A" + id], page.Result["items"].AsArray().Select(u => (string)u["fBillNo"]));
        var found = await Bar("billPage", modelKey, new { page = 1, pageSize = 10, conditions = Like("BillNo", "B" + id) });
        // BillNo Like B{id} leaves only B's line, which is WL02.
        Assert.Equal(["WL02"], found.Result["items"].AsArray().Select(u => (string)u["fItemNumber"]));

        // ICMO has no entry table, so its line is given entry id 0; the other types use entry 1 of
        // bill A.
        var line = new[] { new { id = $"{id}", entryId = id == 85 ? "0" : "1" } };
        // The A line holds 100, so at 30 a barcode it gives 30, 30, 30 and 10.
        Assert.Equal([30m, 30m, 30m, 10m], await MakeBarcodes(modelKey, new { perQty = 30, comboIds = line }));
        var row = (await Bar("billPage", modelKey, new { page = 1, pageSize = 10, comboIds = line })).Result["items"].AsArray().Single();
        // 30 + 30 + 30 + 10 = 100, the whole line counted as made.
        Assert.Equal(100m, (decimal)row["madeQty"]);
    }

    /// <summary>
    /// For ICItem, item 1 has no entry and totalQty 60, so it gives two barcodes of 30. For
    /// Inventory, entry id 100_1001_ joins stock 100, place 1001 and the empty batch of item 1's
    /// stock row, whose 100 gives 30, 30, 30 and 10.
    /// </summary>
    [Theory]
    [InlineData("K3WiseICItem", "1", "", 60, new[] { 30, 30 })]
    [InlineData("K3WiseInventory", "1", "100_1001_", null, new[] { 30, 30, 30, 10 })]
    public async Task MaterialAndStockRowsAreListedFilteredAndMadeIntoBarcodes(string modelKey, string id, string entryId, int? totalQty, int[] qtys)
    {
        // There are two items and two stock rows, so either model reports a total of 2.
        Assert.Equal(2, (int)(await Bar("billPage", modelKey, new { page = 1, pageSize = 10 })).Result["total"]);
        // Item name Like 垫 matches only WL02 (垫片).
        var found = await Bar("billPage", modelKey, new { page = 1, pageSize = 10, conditions = Like("ItemName", "垫") });
        Assert.Equal(["WL02"], found.Result["items"].AsArray().Select(u => (string)u["fItemNumber"]));

        Assert.Equal(qtys.Select(u => (decimal)u), await MakeBarcodes(modelKey, new { perQty = 30, totalQty, comboIds = new[] { new { id, entryId } } }));
        var listed = await Bar("barcodePage", modelKey, new { page = 1, pageSize = 10, fieldNames = new[] { "MaterialNumber", "Qty" } });
        // The model's barcode listing holds WL01 barcodes that sum to what was made: 60 or 100.
        Assert.Equal(qtys.Sum(), listed.Result["items"].AsArray().Where(u => (string)u["materialNumber"] == "WL01").Sum(u => (decimal)u["qty"]));
    }

    [Fact]
    public async Task StockLocationsAreListedAndPrintedButMakeNoBarcodes()
    {
        // Place name Like 02 finds A区02, which is place A02 of stock CK01.
        var found = await Bar("billPage", "K3WiseStock", new { page = 1, pageSize = 10, conditions = Like("StockLocName", "02") });
        Assert.Equal(["CK01 A02"], found.Result["items"].AsArray().Select(u => $"{u["fStockNumber"]} {u["fSpNumber"]}"));
        // A stock location is refused for barcodes.
        Assert.False((await Bar("newBarcode", "K3WiseStock", new { comboIds = new[] { new { id = "1002" } } })).Ok);

        // The model's report data type goes to the PDF export together with a new template under
        // func key K3WiseStock.
        var report = (string)(await app.GetAsync("barModel/getModelParams", new { modelKey = "K3WiseStock" })).Result["billTypeofIReportData"];
        var template = (long)(await app.PostAsync("sysReportTemplate/add", new { number = "CKCW", name = "仓位", funcKey = "K3WiseStock" })).Result;
        // Exports the found location, by its fid, through the raw client and reads the PDF back as
        // text.
        var pdf = await (await app.Client.PostAsync("/api/sysReportTemplate/exportToPdf", System.Net.Http.Json.JsonContent.Create(new
        {
            templateId = template, typeofIReportData = report, ids = new[] { found.Result["items"][0]["fid"].ToString() },
        }))).Content.ReadAsStringAsync();
        // Each expected line is searched for as the hex of its UTF-16 big-endian bytes, the form
        // in which the test expects the PDF to hold its text.
        foreach (var line in new[] { "Page 1/1", "仓库编码: CK01", "仓位名称: A区02" })
            Assert.Contains(Convert.ToHexString(System.Text.Encoding.BigEndianUnicode.GetBytes(line)), pdf);
    }
}
