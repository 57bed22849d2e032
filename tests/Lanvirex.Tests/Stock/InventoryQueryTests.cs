/*
 * Checks the stock module's query, log, report and bill pages against rows that StockData builds:
 * warehouse, two areas and locations, materials, unit, owner and stocked quantities. Many of these
 * pages filter by the role rights of the signed-in user. Grant links that user to a role and
 * grants the role the test's warehouse, both areas and the owner, and several tests compare the
 * pages before and after it. Bills are added through StockData.AddBill and audited before their
 * effects are checked.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Stock;

/// <summary>Inventory and log queries, bill types, the role rights that limit them, and the stock reports.</summary>
public class InventoryQueryTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// RoleId is the role that Grant gives rights to; UserId is the user that Grant links to it.
    /// </summary>
    private const long RoleId = 1300000000102, UserId = 1300000000111;

    /// <summary>Grants the signed-in user's role the warehouse, its areas and the owner, so the filtered queries show the test's rows.</summary>
    private async Task Grant(StockData d)
    {
        // Checked first so that repeated Grant calls across tests do not insert a second link
        // between the same user and role.
        if (!d.Db.Queryable<SysUserRole>().Any(u => u.UserId == UserId && u.RoleId == RoleId))
            d.Db.Insertable(new SysUserRole { Id = Yitter.IdGenerator.YitIdHelper.NextId(), UserId = UserId, RoleId = RoleId }).ExecuteCommand();
        // Both areas are granted because the stock-in and transfer lines use Loc in Area and Loc2
        // in Area2.
        Assert.True((await app.PostAsync("stkRoleWhArea/saveRoleWhArea", new { roleId = RoleId, warehouseIds = new[] { d.Warehouse }, whAreaIds = new[] { d.Area, d.Area2 } })).Ok);
        Assert.True((await app.PostAsync("stkRoleOwner/saveRoleOwner", new { roleId = RoleId, ownerIds = new[] { d.Owner } })).Ok);
    }

    [Fact]
    public async Task InventoryQueryShowsOnlyGrantedStockAndItsLogs()
    {
        var d = new StockData(app);
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 3, d.Loc2));
        var number = d.Db.Queryable<BdMaterial>().First(u => u.Id == d.Material).Number;
        // Before Grant the role has no rights on this warehouse, so the material must not appear.
        var page = await app.PostAsync("stkInventory/customQueryPage", new { page = 1, pageSize = 50 });
        Assert.True(page.Ok, page.ToString());
        Assert.DoesNotContain(number, page.Result!["items"]!.ToJsonString());

        await Grant(d);
        var role = await app.GetAsync("stkRoleWhArea/getRoleWhArea", new { roleId = RoleId });
        Assert.Contains(d.Area2, role.Result!["whAreaIds"]!.AsArray().Select(u => u!.GetValue<long>()));
        page = await app.PostAsync("stkInventory/customQueryPage", new { page = 1, pageSize = 50 });
        Assert.Contains(page.Result!["items"]!.AsArray(), u => u!["materialNumber"]!.GetValue<string>() == number && u["qty"]!.GetValue<decimal>() == 10);
        var logs = await app.PostAsync("stkInventoryLog/customQueryPage", new { page = 1, pageSize = 50 });
        Assert.True(logs.Ok, logs.ToString());
        // At least two, because each stock-in line writes a log and other tests may have added
        // more.
        Assert.True(logs.Result!["total"]!.GetValue<int>() >= 2);
    }

    [Fact]
    public async Task PushFreezeDraftsAFreezeOfTheAvailableStockOfOneWarehouse()
    {
        var d = new StockData(app);
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 3, d.Loc2));
        // Every inventory row of the test warehouse, that is, the 10 and the 3 just stocked in.
        var ids = d.Db.Queryable<StkInventory>().Where(u => u.WarehouseId == d.Warehouse).Select(u => u.Id).ToList();
        var draft = await app.PostAsync("stkInventory/pushFreeze", new { ids });
        Assert.True(draft.Ok, draft.ToString());
        // One draft entry is made per inventory row, carrying its available quantity.
        Assert.Equal(new[] { 10m, 3m }, draft.Result!["entries"]!.AsArray().Select(u => u!["qty"]!.GetValue<decimal>()).OrderDescending());
        // An empty id list is rejected with a message asking the user to select stock.
        Assert.Contains("请选择库存", (await app.PostAsync("stkInventory/pushFreeze", new { ids = Array.Empty<long>() })).Message);
    }

    [Fact]
    public async Task StockReportsSumTheBooks()
    {
        var d = new StockData(app);
        await Grant(d);
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material, 5, d.Loc2));
        var daily = await app.PostAsync("stkDailyInventoryReport/page", new { page = 1, pageSize = 20, materialNumber = d.Db.Queryable<BdMaterial>().First(u => u.Id == d.Material).Number });
        Assert.True(daily.Ok, daily.ToString());
        // 10 in Loc plus 5 in Loc2 gives 15 in the material's single daily row.
        Assert.Equal(15, daily.Result!["items"]![0]!["qty"]!.GetValue<decimal>());

        var outId = await StockData.AddBill(app, "stkOutStock", new { billType = "QTCK", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.Material, qty = 6, unitId = d.Unit, ownerId = d.Owner, srcWhAreaId = d.Area, srcWhLocId = d.Loc, destWhAreaId = d.Area2, destWhLocId = d.Loc2 } } });
        // The out bill is audited so that the turnover report counts its 6.
        await StockData.Audit(app, "stkOutStock", outId);
        var turnover = await app.PostAsync("stkTurnoverDaysReport/page", new { page = 1, pageSize = 20, materialNumber = d.Db.Queryable<BdMaterial>().First(u => u.Id == d.Material).Number });
        Assert.True(turnover.Ok, turnover.ToString());
        var row = turnover.Result!["items"]![0]!;
        // 6 out of 15 in gives 0.4, shown as 40.00%.
        Assert.Equal((15m, 6m, "40.00%"), (row["inboundQuantity"]!.GetValue<decimal>(), row["outboundOrder"]!.GetValue<decimal>(), row["shipmentRate"]!.GetValue<string>()));
    }

    [Fact]
    public async Task ReturnLineSideBillsArePagedAndMarkedPrinted()
    {
        var d = new StockData(app);
        await Grant(d);
        // Building the barcode from the material id keeps it unique to this test's data.
        var barcodeId = d.Add(new BdBarcode { Barcode = "RL" + d.Material, MaterialId = d.Material, Qty = 2, UnitId = d.Unit, WarehouseId = d.Warehouse, WhAreaId = d.Area, OwnerId = d.Owner });
        var id = d.Add(new StkReturnLineSide { BillNo = "TX" + barcodeId, DocumentStatus = DocumentStatus.Draft, CreateTime = DateTime.Now });
        // The entry's Id equals the header id, which links it to the bill; EntryId only needs to
        // be distinct.
        d.Db.Insertable(new StkReturnLineSideEntry { Id = id, EntryId = barcodeId + 1, BarcodeId = barcodeId, MaterialId = d.Material, Qty = 2, UnitId = d.Unit }).ExecuteCommand();
        var page = await app.PostAsync("stkReturnLineSide/page", new { page = 1, pageSize = 20, barcode = "RL" + d.Material });
        Assert.True(page.Ok, page.ToString());
        Assert.Single(page.Result!["items"]!.AsArray());
        Assert.True((await app.PostAsync("stkReturnLineSide/updatePrinted", new { ids = new[] { id } })).Ok);
        Assert.Equal(PrintStatus.已打印, d.Db.Queryable<StkReturnLineSide>().First(u => u.Id == id).IsPrinted);
    }

    [Fact]
    public async Task FreezeAndLockLogsRecordEachChange()
    {
        var d = new StockData(app);
        await Grant(d);
        await d.StockIn(app, (d.Material, 10, d.Loc));
        var number = d.Db.Queryable<BdMaterial>().First(u => u.Id == d.Material).Number;
        // Freezes 4 of the 10 stocked in Loc.
        var freeze = await StockData.AddBill(app, "stkFreeze", new { billType = "KCDJD", date = DateTime.Today, warehouseId = d.Warehouse, entries = new[] { d.Line(1, d.Material, 4, d.Loc) } });
        await StockData.Audit(app, "stkFreeze", freeze);
        // Unfreezes by the entry id of the freeze line just audited.
        Assert.True((await app.PostAsync("stkFreeze/unFreeze", new { entryIds = new[] { d.Db.Queryable<StkFreezeEntry>().First(u => u.Id == freeze).EntryId } })).Ok);
        var outId = await StockData.AddBill(app, "stkOutStock", new { billType = "QTCK", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.Material, qty = 3, unitId = d.Unit, ownerId = d.Owner, srcWhAreaId = d.Area, srcWhLocId = d.Loc, destWhAreaId = d.Area2, destWhLocId = d.Loc2 } } });
        await StockData.Audit(app, "stkOutStock", outId);

        // Qtys keeps only this material's rows and sorts their quantities, so the test does not
        // depend on the page order.
        async Task<decimal[]> Qtys(string service) => (await app.PostAsync(service + "/customQueryPage", new { page = 1, pageSize = 50 })).Result!["items"]!.AsArray()
            .Where(u => u!["materialNumber"]!.GetValue<string>() == number).Select(u => u!["qty"]!.GetValue<decimal>()).Order().ToArray();
        // The freeze logs +4 and the unfreeze logs -4, which sort to -4, 4.
        Assert.Equal(new[] { -4m, 4m }, await Qtys("stkInventoryFreezeLog"));
        // The out bill's 3 shows up once as +3 and once as -3 in the lock log.
        Assert.Equal(new[] { -3m, 3m }, await Qtys("stkInventoryLockLog"));
    }

    [Fact]
    public async Task BillTypesAreListedAndLookedUpByEntity()
    {
        var d = new StockData(app);
        // QTRK already exists for StkInStock; this adds a second type for the same entity.
        Assert.True((await app.PostAsync("stkBillType/add", new { number = "QTRK2", name = "其他入库2", entityName = "StkInStock" })).Ok);
        var list = (await app.GetAsync("stkBillType/getBillType", new { entityName = "StkInStock" })).Result!.AsArray();
        Assert.Equal(new[] { "QTRK", "QTRK2" }, list.Select(u => u!["number"]!.GetValue<string>()).Order());
        var lookup = await app.PostAsync("stkBillType/lookupQuery", new { page = 1, pageSize = 10, entityName = "StkInStock" });
        Assert.Equal(new[] { "QTRK", "QTRK2" }, lookup.Result!["items"]!.AsArray().Select(u => u!["number"]?.GetValue<string>()).Order());
    }

    [Fact]
    public async Task UnpackReportListsTheUnpackedBarcodesAndExportsThem()
    {
        var d = new StockData(app);
        await Grant(d);
        // Both entries share one notice number built from the unit id, so the page's billNo filter
        // matches exactly these two.
        foreach (var (barcode, material) in new[] { ("UB1", d.Material), ("UB2", d.Material2) })
            d.Add(new StkUnpackEntry { StkOutNoticeBillNo = "CK-U" + d.Unit, MaterialId = material, UnitId = d.Unit, WarehouseId = d.Warehouse, BarcodeNo = barcode, NoticeQty = 5, UnpackQty = 2, UnpackDate = DateTime.Now });
        var page = await app.PostAsync("stkUnpackReport/page", new { page = 1, pageSize = 10, billNo = "CK-U" + d.Unit });
        Assert.True(page.Ok, page.ToString());
        Assert.Equal(new[] { "UB1", "UB2" }, page.Result!["items"]!.AsArray().Select(u => u!["barcodeNo"]!.GetValue<string>()).Order());
        // The raw client is used because the answer is a file and not a JSON envelope.
        var export = await app.Client.PostAsync("/api/stkUnpackReport/exportByQuery", System.Net.Http.Json.JsonContent.Create(new { billNo = "CK-U" + d.Unit }));
        Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", export.Content.Headers.ContentType?.MediaType);
    }

    [Fact]
    public async Task BillListsShowOnlyBillsOfGrantedWarehousesAreasAndOwners()
    {
        var d = new StockData(app);
        // StockIn returns the id of the in-stock bill, which Listed looks for.
        var id = await d.StockIn(app, (d.Material, 2, d.Loc));
        async Task<bool> Listed()
        {
            // fieldNames limits the columns returned; Id is included so the row can be matched.
            var r = await app.PostAsync("stkInStock/customQueryPage", new { page = 1, pageSize = 50, fieldNames = new[] { "Id", "BillNo" } });
            Assert.True(r.Ok, r.ToString());
            return r.Result!["items"]!.AsArray().Any(u => u!["id"]!.GetValue<long>() == id);
        }
        // Before Grant the bill's warehouse, area and owner are not granted, so the bill stays
        // hidden.
        Assert.False(await Listed());
        await Grant(d);
        Assert.True(await Listed());
    }
}
