/*
 * Runs the stock count screen against an audited count sheet of bill type JTPD. Each test stocks
 * material in through StockData and adds the JTPD bill type only if no row for it exists yet. It
 * then creates and audits a sheet for one area and adds BdBarcode labels in stock there. The sheet
 * is selected first, then the area and location as one 'area__location' key, and only then are
 * labels scanned. A scan sends a JSON object with a barcode field, and the result's
 * summary.scanQty totals what has been counted.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Tests.Stock;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Counting stock on the handheld against an approved count sheet (bill type JTPD).</summary>
public class StockCountTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task ScannedLabelsAreCountedOnTheSheet()
    {
        var d = new StockData(app);
        // Puts 10 of Material and 5 of Material2 into stock at Loc.
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 5, d.Loc));
        if (!d.Db.Queryable<StkBillType>().Any(u => u.EntityName == "StkStockCount" && u.Number == "JTPD"))
            d.Add(new StkBillType { EntityName = "StkStockCount", Number = "JTPD", Name = "JTPD" });
        var id = await StockData.AddBill(app, "stkStockCount", new { billType = "JTPD", name = "静态盘点", date = DateTime.Today, warehouseId = d.Warehouse,
            whAreaEntries = new[] { new { seq = 1, whAreaId = d.Area } } });
        await StockData.Audit(app, "stkStockCount", id);
        // Label adds a stock label at the given area and location and returns it wrapped in the
        // JSON the scan expects.
        string Label(long material, decimal qty, long area, long loc)
        {
            var code = PdaModelClient.Code("L");
            d.Add(new BdBarcode { Barcode = code, MaterialId = material, Qty = qty, WhAreaId = area, WhLocId = loc, UnitId = d.Unit, Status = BdBarcodeStatus.Stock });
            return $$"""{"barcode":"{{code}}"}""";
        }
        // 6 of Material and 5 of Material2, both in the area and location selected below.
        var l1 = Label(d.Material, 6, d.Area, d.Loc);
        var l2 = Label(d.Material2, 5, d.Area, d.Loc);

        var pda = new PdaModelClient(app, "StkStockCount");
        await pda.Open();
        // Scanning before a count sheet is selected is refused.
        Assert.Contains("请先选择盘点单", (await pda.Scan(l1)).Message);
        Assert.True((await pda.Select("SourceInfo", $"{id}")).Ok);
        // StockInfo takes the area and location ids joined by a double underscore.
        Assert.True((await pda.Select("StockInfo", $"{d.Area}__{d.Loc}")).Ok);
        await pda.Scan(l1);
        var shown = await pda.Scan(l2);
        Assert.True(shown.Ok, shown.ToString());
        // 6 + 5 = 11.
        Assert.Equal(11m, (decimal)shown.Result["summary"]["scanQty"]);
        // A repeat of l1 is refused as already scanned and adds nothing.
        Assert.Contains("已扫描", (await pda.Scan(l1)).Message);
        // A label in Area2 / Loc2, not the selected place, is refused as not consistent, so the
        // total stays at 11.
        Assert.Contains("不一致", (await pda.Scan(Label(d.Material, 1, d.Area2, d.Loc2))).Message);

        Assert.True((await pda.Submit("SubmitBill")).Ok);
        var logs = d.Db.Queryable<StkStockCountBarcodeLog>().Where(u => u.StockCountId == id).ToList();
        // The sheet's barcode logs add up to the same 11.
        Assert.Equal(11m, logs.Sum(u => u.Qty));
    }

    [Fact]
    public async Task ALabelSpreadOverTwoLinesCountsEachLinesShare()
    {
        var d = new StockData(app);
        // Two in-stock lines of the same material, one per owner: 4m + 2 * i gives 4 for Owner and
        // 6 for Owner2, both at Area / Loc.
        var inId = await StockData.AddBill(app, "stkInStock", new { billType = "QTRK", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { d.Owner, d.Owner2 }.Select((owner, i) => new { seq = i + 1, materialId = d.Material, qty = 4m + 2 * i, unitId = d.Unit, ownerId = owner, destWhAreaId = d.Area, destWhLocId = d.Loc }) });
        await StockData.Audit(app, "stkInStock", inId);
        if (!d.Db.Queryable<StkBillType>().Any(u => u.EntityName == "StkStockCount" && u.Number == "JTPD"))
            d.Add(new StkBillType { EntityName = "StkStockCount", Number = "JTPD", Name = "JTPD" });
        var id = await StockData.AddBill(app, "stkStockCount", new { billType = "JTPD", name = "静态盘点", date = DateTime.Today, warehouseId = d.Warehouse,
            whAreaEntries = new[] { new { seq = 1, whAreaId = d.Area } } });
        await StockData.Audit(app, "stkStockCount", id);
        // Unlike the first test's helper, Label returns the bare code; the scans below wrap it in
        // JSON themselves.
        string Label(decimal qty)
        {
            var code = PdaModelClient.Code("L");
            d.Add(new BdBarcode { Barcode = code, MaterialId = d.Material, Qty = qty, WhAreaId = d.Area, WhLocId = d.Loc, UnitId = d.Unit, Status = BdBarcodeStatus.Stock });
            return code;
        }
        // Labels of 10 and 1; only l1 remains after the delete below.
        var (l1, l2) = (Label(10), Label(1));

        var pda = new PdaModelClient(app, "StkStockCount");
        await pda.Open();
        await pda.Select("SourceInfo", $"{id}");
        await pda.Select("StockInfo", $"{d.Area}__{d.Loc}");
        await pda.Scan($$"""{"barcode":"{{l1}}"}""");
        await pda.Scan($$"""{"barcode":"{{l2}}"}""");
        // The search value is JSON nested as a string inside the JSON request; the first hit's
        // detailId feeds the delete.
        var found = await pda.Field("SearchBarcode", $$"""{"pageIndex":1,"searchValue":"{\"searchValue\":\"{{l2}}\"}"}""");
        var shown = await pda.Delete("DeleteBarcode", (string)found.Result["barcodes"][0]["detailId"]);
        // Removing l2's 1 leaves 11 − 1 = 10.
        Assert.Equal(10m, (decimal)shown.Result["summary"]["scanQty"]);

        Assert.True((await pda.Submit("SubmitBill")).Ok);
        var counted = d.Db.Queryable<StkStockCountEntry>().Where(u => u.Id == id).ToList().OrderBy(u => u.Seq).Select(u => u.CountQty);
        // l1's 10 is spread over the two sheet lines as 4 and 6, the same split as the two owners'
        // stock, rather than being put on one line.
        Assert.Equal([4m, 6m], counted);
    }

    [Fact]
    public async Task AScannedContainerCountsItsLabels()
    {
        var d = new StockData(app);
        // 5 in stock, the same total as the container's labels.
        await d.StockIn(app, (d.Material, 5, d.Loc));
        if (!d.Db.Queryable<StkBillType>().Any(u => u.EntityName == "StkStockCount" && u.Number == "JTPD"))
            d.Add(new StkBillType { EntityName = "StkStockCount", Number = "JTPD", Name = "JTPD" });
        var id = await StockData.AddBill(app, "stkStockCount", new { billType = "JTPD", name = "静态盘点", date = DateTime.Today, warehouseId = d.Warehouse,
            whAreaEntries = new[] { new { seq = 1, whAreaId = d.Area } } });
        await StockData.Audit(app, "stkStockCount", id);
        var container = PdaModelClient.Code("C");
        // The container's two labels, of 2 and 3, point to it through ContainerId.
        var containerId = d.Add(new BdContainer { Number = container });
        foreach (var qty in new[] { 2m, 3m })
            d.Add(new BdBarcode { Barcode = PdaModelClient.Code("L"), MaterialId = d.Material, Qty = qty, WhAreaId = d.Area, WhLocId = d.Loc, UnitId = d.Unit, ContainerId = containerId, Status = BdBarcodeStatus.Stock });

        var pda = new PdaModelClient(app, "StkStockCount");
        await pda.Open();
        await pda.Select("SourceInfo", $"{id}");
        await pda.Select("StockInfo", $"{d.Area}__{d.Loc}");
        // Scanning the container number counts all its labels, 2 + 3 = 5.
        var shown = await pda.Scan($$"""{"barcode":"{{container}}"}""");
        Assert.True(shown.Ok, shown.ToString());
        Assert.Equal(5m, (decimal)shown.Result["summary"]["scanQty"]);
    }
}
