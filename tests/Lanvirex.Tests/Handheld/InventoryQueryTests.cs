/*
 * Queries local stock on the handheld. The fixed role is given the stock data's warehouse, its
 * areas and its owner, and stock is booked in with the StockData helper. A scanned label or a
 * picked location then sets the filters on PdaLocalBillInventoryQueryModel. sourceSearch returns
 * rows whose subValue starts with the quantity, and the test compares only that first
 * space-separated token.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Tests.Stock;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Querying stock on the handheld: a scanned label or a picked location sets the filters, the search pages the stock rows.</summary>
public class InventoryQueryTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task ScannedLabelFindsTheStockOfItsMaterialAndLocation()
    {
        var d = new StockData(app);
        const long roleId = 1300000000102, userId = 1300000000111;
        if (!d.Db.Queryable<SysUserRole>().Any(u => u.UserId == userId && u.RoleId == roleId))
            d.Add(new SysUserRole { UserId = userId, RoleId = roleId });
        await app.PostAsync("stkRoleWhArea/saveRoleWhArea", new { roleId, warehouseIds = new[] { d.Warehouse }, whAreaIds = new[] { d.Area, d.Area2 } });
        await app.PostAsync("stkRoleOwner/saveRoleOwner", new { roleId, ownerIds = new[] { d.Owner } });
        // Stock booked in: Material 10 at Loc, Material2 5 at Loc, and Material 4 at Loc2.
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 5, d.Loc), (d.Material, 4, d.Loc2));
        var label = PdaModelClient.Code("L");
        d.Add(new BdBarcode { Barcode = label, MaterialId = d.Material, Qty = 1, WhAreaId = d.Area, WhLocId = d.Loc });

        var pda = new PdaModelClient(app, "PdaLocalBillInventoryQueryModel");
        await pda.Open();
        Assert.Contains("Pda1013", (await pda.Scan("NOPE")).Message);
        await pda.Scan(label);
        var found = await pda.Select("sourceSearch", "");
        // The label carries Material at Area/Loc, so the search keeps only the 10. It leaves out
        // Material2's 5 at the same location and Material's 4 at Loc2.
        Assert.Equal(["10"], found.Result["sources"].AsArray().Select(r => ((string)r["subValue"]).Split(' ')[0]));

        // The Stock key is "<area id>_<location id>". Picking Area2/Loc2 moves the search to where
        // Material has 4.
        await pda.Select("sources.Stock", $"{d.Area2}_{d.Loc2}");
        var other = await pda.Select("sourceSearch", "");
        Assert.Equal(["4"], other.Result["sources"].AsArray().Select(r => ((string)r["subValue"]).Split(' ')[0]));
    }
}
