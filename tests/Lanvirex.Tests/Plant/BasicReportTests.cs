/*
 * Report endpoint tests, each seeding its own rows through the DI `ISqlSugarClient` and posting a
 * query through the app fixture. The outbound detail report sums out-stock lines per day,
 * warehouse, customer and material, and filters by number or name. It also derives box counts from
 * `StdPackingQty` and ordered quantities from the linked out-notice lines. The product trace test
 * points the static `K3CloudStore.DataFolder` at a temporary folder of bill JSON files, and
 * restores it in `finally` because other tests share that setting.
 */
using Kingdee.CDP.WebApi.SDK.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Xunit;

namespace Lanvirex.Tests.Plant;

/// <summary>The outbound detail report over out-stock bills, and the checks of the product material trace.</summary>
public class BasicReportTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task OutboundLinesAreSummedByDayWarehouseCustomerAndMaterial()
    {
        var db = app.Services.GetRequiredService<ISqlSugarClient>();
        var day = new DateTime(2024, 3, 5);
        // The standard packing quantity of 12 turns pieces into boxes in the report.
        db.Insertable(new BdMaterial { Id = 7001, Number = "M1", Name = "酱香500ml", StdPackingQty = 12 }).ExecuteCommand();
        // OUT1 and OUT2 fall on the queried day. OUT3 is three days earlier and must drop out.
        db.Insertable(new List<StkOutStock>
        {
            new() { Id = 7101, BillNo = "OUT1", Date = day.AddHours(9), WarehouseId = 1, CustomerId = 9 },
            new() { Id = 7102, BillNo = "OUT2", Date = day.AddHours(15), WarehouseId = 1, CustomerId = 9 },
            new() { Id = 7103, BillNo = "OUT3", Date = day.AddDays(-3), WarehouseId = 1, CustomerId = 9 },
        }).ExecuteCommand();
        // The in-range pieces are 24 + 12 = 36, giving 36 / 12 = 3 boxes. Taste values 1 + 2 give
        // the taste quantity of 3; the third entry's 5 is outside the range.
        db.Insertable(new List<StkOutStockEntry>
        {
            new() { EntryId = 7201, Id = 7101, MaterialId = 7001, Qty = 24, Taste = 1 },
            new() { EntryId = 7202, Id = 7102, MaterialId = 7001, Qty = 12, Taste = 2 },
            new() { EntryId = 7203, Id = 7103, MaterialId = 7001, Qty = 5 },
        }).ExecuteCommand();

        // The range runs from the day's midnight to the next midnight, covering both the 9:00 and
        // 15:00 bills.
        var r = await app.PostAsync("basicReport/page", new { page = 1, pageSize = 10, billDateBegin = day, billDateEnd = day.AddDays(1) });
        Assert.True(r.Ok, r.ToString());
        // Both bills share warehouse, customer and material, so they merge into a single row.
        Assert.Equal(1, (int)r.Result["total"]);
        var row = r.Result["items"][0];
        Assert.Equal((36m, 3m, 3m), ((decimal)row["actualPieceQuantity"], (decimal)row["actualBoxQuantity"], (decimal)row["tasteQuantity"]));

        // The raw client is used so the file response's headers and body can be read.
        var export = await app.Client.PostAsync("/api/basicReport/exportByQuery", System.Net.Http.Json.JsonContent.Create(new { billDateBegin = day, billDateEnd = day.AddDays(1) }));
        // `FileNameStar` is the encoded filename form of the content disposition, and it must
        // start with the report name.
        Assert.StartsWith("基础报表_2", export.Content.Headers.ContentDisposition!.FileNameStar);
        // The export is an xlsx, which is a zip archive, so the first sheet's XML is read straight
        // from it.
        using var zip = new System.IO.Compression.ZipArchive(await export.Content.ReadAsStreamAsync());
        var sheet = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml")!.Open()).ReadToEnd();
        Assert.Contains("<row r=\"2\"", sheet); // the one summed line under the header
        Assert.DoesNotContain("<row r=\"3\"", sheet);
    }

    [Fact]
    public async Task TheReportKeepsOnlyTheWarehouseChannelAndMaterialAskedFor()
    {
        var db = app.Services.GetRequiredService<ISqlSugarClient>();
        var day = new DateTime(2024, 4, 5);
        // Materials, warehouses and customers get numbers and names here because the filters match
        // on those, not on ids.
        db.Insertable(new List<BdMaterial> { new() { Id = 7011, Number = "F-M1", Name = "酱香", StdPackingQty = 12 }, new() { Id = 7012, Number = "F-M2", Name = "浓香", StdPackingQty = 6 } }).ExecuteCommand();
        db.Insertable(new List<BdWarehouse> { new() { Id = 7021, Number = "F-W1", Name = "一号仓" }, new() { Id = 7022, Number = "F-W2", Name = "二号仓" } }).ExecuteCommand();
        db.Insertable(new List<BdCustomer> { new() { Id = 7031, Number = "F-C1", Name = "渠道甲" }, new() { Id = 7032, Number = "F-C2", Name = "渠道乙" } }).ExecuteCommand();
        db.Insertable(new List<StkOutStock>
        {
            new() { Id = 7111, BillNo = "F-OUT1", Date = day, WarehouseId = 7021, CustomerId = 7031 },
            new() { Id = 7112, BillNo = "F-OUT2", Date = day, WarehouseId = 7022, CustomerId = 7032 },
        }).ExecuteCommand();
        db.Insertable(new List<StkOutStockEntry>
        {
            new() { EntryId = 7211, Id = 7111, MaterialId = 7011, Qty = 24 },
            new() { EntryId = 7212, Id = 7111, MaterialId = 7012, Qty = 6 },
            new() { EntryId = 7213, Id = 7112, MaterialId = 7011, Qty = 12 },
        }).ExecuteCommand();

        // The filter's name is a parameter, so a dictionary is used where an anonymous type could
        // not take a computed property name. The rows come back sorted as
        // "warehouse/customer/material:pieces".
        async Task<IEnumerable<string>> Rows(string filter, string value)
        {
            var r = await app.PostAsync("basicReport/page", new Dictionary<string, object> { ["page"] = 1, ["pageSize"] = 10, ["billDateBegin"] = day, ["billDateEnd"] = day.AddDays(1), [filter] = value });
            Assert.True(r.Ok, r.ToString());
            return r.Result["items"].AsArray().Select(u => $"{u["warehouseId"]}/{u["customerId"]}/{u["materialId"]}:{(decimal)u["actualPieceQuantity"]:0}").Order();
        }
        // Filtering on warehouse F-W1 keeps both lines of F-OUT1 and drops F-OUT2.
        Assert.Equal(["7021/7031/7011:24", "7021/7031/7012:6"], await Rows("warehouseNumber", "F-W1"));
        // Filtering on customer name keeps only F-OUT2's line.
        Assert.Equal(["7022/7032/7011:12"], await Rows("customerName", "渠道乙"));
        // Filtering on material number keeps only the F-M2 line of F-OUT1.
        Assert.Equal(["7021/7031/7012:6"], await Rows("materialNumber", "F-M2"));
    }

    [Fact]
    public async Task OrderedQuantitiesComeFromTheOutNoticeLinesAndGiveTheFulfillmentRate()
    {
        var db = app.Services.GetRequiredService<ISqlSugarClient>();
        var day = new DateTime(2024, 5, 5);
        db.Insertable(new BdMaterial { Id = 7041, Number = "O-M1", Name = "清香", StdPackingQty = 12 }).ExecuteCommand();
        db.Insertable(new BdWarehouse { Id = 7042, Number = "O-W1", Name = "三号仓" }).ExecuteCommand();
        db.Insertable(new BdCustomer { Id = 7043, Number = "O-C1", Name = "渠道丙" }).ExecuteCommand();
        // One notice line orders 36, and both out-stock lines point to it through their source
        // key, bill id and entry id.
        db.Insertable(new StkOutNoticeEntry { EntryId = 7044, Id = 7045, MaterialId = 7041, Qty = 36 }).ExecuteCommand();
        db.Insertable(new List<StkOutStock>
        {
            new() { Id = 7121, BillNo = "O-OUT1", Date = day.AddHours(9), WarehouseId = 7042, CustomerId = 7043 },
            new() { Id = 7122, BillNo = "O-OUT2", Date = day.AddHours(15), WarehouseId = 7042, CustomerId = 7043 },
        }).ExecuteCommand();
        db.Insertable(new List<StkOutStockEntry>
        {
            new() { EntryId = 7221, Id = 7121, MaterialId = 7041, Qty = 12, SrcBillKey = "StkOutNotice", SrcBillId = 7045, SrcBillEntryId = 7044 },
            new() { EntryId = 7222, Id = 7122, MaterialId = 7041, Qty = 12, SrcBillKey = "StkOutNotice", SrcBillId = 7045, SrcBillEntryId = 7044 },
        }).ExecuteCommand();

        // Both lines point to the same notice line, yet the expected ordered quantity is 36, not
        // 72.
        var r = await app.PostAsync("basicReport/page", new { page = 1, pageSize = 10, billDateBegin = day, billDateEnd = day.AddDays(1), warehouseNumber = "O-W1" });
        Assert.True(r.Ok, r.ToString());
        var row = r.Result["items"].AsArray().Single();
        // Ordered boxes are 36 / 12 = 3. The rate is 24 shipped over 36 ordered, which is 66.67%.
        Assert.Equal(("O-W1", "O-C1", "O-M1", 36m, 3m, "66.67%"),
            ((string)row["warehouseNumber"], (string)row["customerNumber"], (string)row["materialNumber"], (decimal)row["orderPieceQuantity"], (decimal)row["orderBoxQuantity"], (string)row["fulfillmentRate"]));
    }

    [Fact]
    public async Task ProductTraceFollowsTheErpReceiptToItsPickListAndIssuedBarcodes()
    {
        var folder = Directory.CreateTempSubdirectory("k3cloud-").FullName;
        // The old folder is kept so the shared store can be restored after this test.
        var oldFolder = K3CloudStore.DataFolder;
        // The production receipt RK1 makes product P1, lot B1, for order 50, entry 51.
        File.WriteAllText(Path.Combine(folder, "PRD_INSTOCK.json"), """
            [{"FID":900,"FBillNo":"RK1","FEntity":[{"FEntryID":901,"FMoId":50,"FMoEntryId":51,"FMaterialId":{"FNumber":"P1","FName":"成品"},"FLot":{"FNumber":"B1"}}]}]
            """);
        // The pick list LL1 belongs to the same order and entry, and has two entries for the raw
        // materials R1 and R2.
        File.WriteAllText(Path.Combine(folder, "PRD_PickMtrl.json"), """
            [{"FID":910,"FBillNo":"LL1","FEntity":[{"FEntryID":911,"FMoId":50,"FMoEntryId":51,"FMaterialId":{"FNumber":"R1"},"FLot":{"FNumber":"RB1"}},
              {"FEntryID":912,"FMoId":50,"FMoEntryId":51,"FMaterialId":{"FNumber":"R2"},"FLot":{"FNumber":"RB2"}}]}]
            """);
        // The folder is switched only after both files are written, so the store never reads a
        // half-filled folder.
        K3CloudStore.DataFolder = folder;
        try
        {
            // Each missing-input case is checked by message first: no material number, then no
            // lot.
            Assert.Contains("请输入产品物料编码", (await app.PostAsync("produceMaterial/page", new { page = 1, pageSize = 10, batchNo = "B1" })).Message);
            Assert.Contains("请输入产品物料批号", (await app.PostAsync("produceMaterial/page", new { page = 1, pageSize = 10, materialNumber = "M1" })).Message);
            // M1 matches no receipt material, so the ERP lookup finds no receipt.
            Assert.Contains("ERP没有找到生产入库单", (await app.PostAsync("produceMaterial/page", new { page = 1, pageSize = 10, materialNumber = "M1", batchNo = "B1" })).Message);
            // With the receipt and pick list found but no barcodes yet, the message lists the pick
            // list number once per entry, hence LL1 twice.
            Assert.Contains("没有找到生产领料条码, 领料单号[LL1,LL1]", (await app.PostAsync("produceMaterial/page", new { page = 1, pageSize = 10, materialNumber = "P1", batchNo = "B1" })).Message);
            var db = app.Services.GetRequiredService<ISqlSugarClient>();
            var time = new DateTime(2024, 3, 5, 8, 0, 0);
            db.Insertable(new List<BarBarcode>
            {
                new() { Id = 7301, Barcode = "BC1", MaterialNumber = "R1", MaterialName = "原料1", PackageNumber = "PK1", TenantId = 1300000000001 },
                new() { Id = 7302, Barcode = "BC2", MaterialNumber = "R2", MaterialName = "原料2", TenantId = 1300000000001 },
            }).ExecuteCommand();
            // Builds a barcode log against pick list 910. A return-type entry targets
            // `PRD_ReturnMtrl`, any other `PRD_PickMtrl`. Its time is the base plus the given
            // hours, and the user is "U" plus those hours.
            BarBarcodeLog Log(long id, long barcodeId, BarOpType type, string entryId, int hours) => new()
            {
                Id = id, BarcodeId = barcodeId, OpType = type, TargetBillKey = type == BarOpType.退料单领料 ? "PRD_ReturnMtrl" : "PRD_PickMtrl",
                TargetBillId = "910", TargetBillEntryId = entryId, CreateTime = time.AddHours(hours), CreateUserName = "U" + hours, TenantId = 1300000000001,
            };
            // BC1 is picked at +2 h by U2 and has a return entry at +1 h by U1. BC2 is only
            // picked, at +3 h by U3.
            db.Insertable(new List<BarBarcodeLog> { Log(7401, 7301, BarOpType.OP_PICKMTRL, "911", 2), Log(7402, 7302, BarOpType.OP_PICKMTRL, "912", 3), Log(7403, 7301, BarOpType.退料单领料, "911", 1) }).ExecuteCommand();

            var r = await app.PostAsync("produceMaterial/page", new { page = 1, pageSize = 10, materialNumber = "P1", batchNo = "B1" });
            Assert.True(r.Ok, r.ToString());
            var rows = r.Result["items"].AsArray().OrderBy(u => (string)u["barcode"]).Select(u =>
                $"{u["barcode"]}|{u["batchNo"]}|{u["produceMaterialNumber"]}|{u["produceBatchNo"]}|{u["inUser"]}|{u["outUser"]}").ToList();
            // BC1 shows U1 as in-user and U2 as out-user. BC2 has no return log, so its in-user is
            // empty.
            Assert.Equal(["BC1|RB1|P1|B1|U1|U2", "BC2|RB2|P1|B1||U3"], rows);
        }
        finally
        {
            // The folder is restored and the temporary one is deleted recursively even when an
            // assertion fails.
            K3CloudStore.DataFolder = oldFolder;
            Directory.Delete(folder, true);
        }
    }
}
