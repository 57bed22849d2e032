/*
 * Exercises the production verification endpoints through the app's HTTP client, seeding rows
 * either through the API or directly in the database with ProdData. Each test builds its own
 * ProdData, whose Key is appended to every bill number and barcode the test creates, and the
 * endpoints are searched by those values. A parts rule is added over the API, then its record and
 * barcode lines are inserted directly, read back, counted and deleted. BOM lines are seeded with
 * checked quantities so the unchecked remainder can be asserted. Bind records are looked up by the
 * exact finished barcode and then removed.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Production;

/// <summary>Parts and BOM verification of finished goods, and the records of material bound to them.</summary>
public class VerificationTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task PartsRuleAndRecordsListTheirMaterials()
    {
        var d = new ProdData(app);
        var rule = await app.PostAsync("prdPartsVerificationRuleService/add", new
        {
            billNo = "PV" + d.Key, name = "配件", productId = d.Product, date = DateTime.Today,
            entries = new[] { new { seq = 1, materialId = d.Part, qty = 2 }, new { seq = 2, materialId = d.Product, qty = 1 } },
        });
        Assert.True(rule.Ok, rule.ToString());
        var lines = await app.PostAsync("prdPartsVerificationRuleService/detailPage", new { productNumber = "P" + d.Key, page = 1, pageSize = 10 });
        // The product's number is P plus the key and the part's is R plus the key; sorting keeps
        // the check independent of page order.
        Assert.Equal(["P" + d.Key, "R" + d.Key], lines.Result["items"].AsArray().Select(u => (string)u["materialNumber"]).Order());

        // d.Add returns each new id: one finished-goods barcode here and two part barcodes below,
        // which the record and its lines refer to.
        var product = d.Add(new BdBarcode { Barcode = "SN" + d.Key, MaterialId = d.Product, UnitId = d.Unit, Qty = 1 });
        var parts = new[] { "PA" + d.Key, "PB" + d.Key }.Select(c => d.Add(new BdBarcode { Barcode = c, MaterialId = d.Part, UnitId = d.Unit, Qty = 2 })).ToList();
        // The rule id comes from the add call's result.
        var record = d.Add(new PrdPartsVerificationRecord { BillNo = "PR" + d.Key, ProductId = d.Product, RuleId = rule.Result.GetValue<long>(), BarcodeId = product });
        // Lines go straight into the table: Id holds the header record's id, EntryId a fresh key,
        // and Seq 1 and 2 follow the list order.
        d.Db.Insertable(parts.Select((b, i) => new PrdPartsVerificationBarcodeRecord { EntryId = ProdData.NewId(), Id = record, Seq = i + 1, BarcodeId = b, Qty = 2 }).ToList()).ExecuteCommand();

        var recorded = await app.PostAsync("prdPartsVerificationRecordService/detailPage", new { barcode = "SN" + d.Key, page = 1, pageSize = 10 });
        Assert.True(recorded.Ok, recorded.ToString());
        Assert.Equal(["PA" + d.Key, "PB" + d.Key], recorded.Result["items"].AsArray().Select(u => (string)u["materialBarcode"]).Order());
        // recordPage counts the bound lines under the same barcode, two here.
        Assert.Equal(2, (await app.PostAsync("prdPartsVerificationRuleService/recordPage", new { barcode = "SN" + d.Key, page = 1, pageSize = 10 })).Result["total"].GetValue<int>());
        // Deleting by the header id also removes its lines, since the detail search then finds
        // none.
        Assert.True((await app.PostAsync("prdPartsVerificationRuleService/deleteRecord", new { id = record })).Ok);
        Assert.Equal(0, (await app.PostAsync("prdPartsVerificationRecordService/detailPage", new { barcode = "SN" + d.Key, page = 1, pageSize = 10 })).Result["total"].GetValue<int>());
    }

    [Fact]
    public async Task BomVerificationShowsWhatIsStillToCheck()
    {
        var d = new ProdData(app);
        var (mi, _, _) = await d.AuditedMi(app, 10);
        // The bill points at the audited order, whose id is the only part of the tuple used, and
        // is already approved.
        var bill = d.Add(new PrdBomVerification { BillNo = "BV" + d.Key, PrdMiId = mi, DocumentStatus = DocumentStatus.Approved });
        d.Db.Insertable(new List<PrdBomVerificationEntry>
        {
            new() { EntryId = ProdData.NewId(), Id = bill, Seq = 1, MaterialId = d.Part, Qty = 20, ValidateQty = 8, Status = BOMVerificationStatus.Verifying },
            new() { EntryId = ProdData.NewId(), Id = bill, Seq = 2, MaterialId = d.Product, Qty = 5, ValidateQty = 5, IsVerified = true, Status = BOMVerificationStatus.Completed },
        }).ExecuteCommand();
        var all = await app.PostAsync("prdBOMVerificationService/detailPage", new { productNumber = "P" + d.Key, page = 1, pageSize = 10 });
        Assert.True(all.Ok, all.ToString());
        // Sorted by material number, the product (P…) comes before the part (R…), hence 0 then 12.
        Assert.Equal([0m, 12m], all.Result["items"].AsArray().OrderBy(u => (string)u["materialNumber"]).Select(u => u["unQty"].GetValue<decimal>()));
        // With isVerified false only the line not yet marked verified, the part, remains.
        var open = await app.PostAsync("prdBOMVerificationService/detailPage", new { productNumber = "P" + d.Key, isVerified = false, page = 1, pageSize = 10 });
        Assert.Equal(["R" + d.Key], open.Result["items"].AsArray().Select(u => (string)u["materialNumber"]));
    }

    [Fact]
    public async Task BindRecordsOfAFinishedBarcodeAreFoundAndRemoved()
    {
        var d = new ProdData(app);
        var sn = "FB" + d.Key;
        foreach (var raw in new[] { "RA", "RB" })
            d.Add(new PrdBindMaterialBarcodeRecord { FinishedBarcode = sn, RawMaterialBarcode = raw + d.Key, BindQty = 1 });
        Assert.True((await app.GetAsync("prdBindMaterialBarcodeRecord/hasBindRecord", new { barcode = sn })).Result.GetValue<bool>());
        // Dropping the last character finds nothing, so the lookup matches the whole barcode
        // rather than a prefix.
        Assert.False((await app.GetAsync("prdBindMaterialBarcodeRecord/hasBindRecord", new { barcode = sn[..^1] })).Result.GetValue<bool>());
        // A GET to the delete endpoint is refused with 405 and removes nothing, as the next check
        // shows.
        Assert.Equal(405, (await app.GetAsync("prdBindMaterialBarcodeRecord/deleteBindRecord", new { barcode = sn })).Status);
        Assert.True((await app.GetAsync("prdBindMaterialBarcodeRecord/hasBindRecord", new { barcode = sn })).Result.GetValue<bool>());
        // Only POST deletes; the barcode travels in the query string and the result is the number
        // of rows removed, two.
        Assert.Equal(2, (await app.PostAsync("prdBindMaterialBarcodeRecord/deleteBindRecord?barcode=" + sn)).Result.GetValue<int>());
        Assert.False((await app.GetAsync("prdBindMaterialBarcodeRecord/hasBindRecord", new { barcode = sn })).Result.GetValue<bool>());
    }
}
