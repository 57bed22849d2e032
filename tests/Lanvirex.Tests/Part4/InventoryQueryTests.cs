using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Part4;

/// <summary>Inventory and log queries, bill types, the role rights that limit them, and the stock reports.</summary>
public class InventoryQueryTests(AppFactory app) : IClassFixture<AppFactory>
{
    private const long RoleId = 1300000000102, UserId = 1300000000111;

    /// <summary>Grants the signed-in user's role the warehouse, its areas and the owner, so the filtered queries show the test's rows.</summary>
    private async Task Grant(StockData d)
    {
        if (!d.Db.Queryable<SysUserRole>().Any(u => u.UserId == UserId && u.RoleId == RoleId))
            d.Db.Insertable(new SysUserRole { Id = Yitter.IdGenerator.YitIdHelper.NextId(), UserId = UserId, RoleId = RoleId }).ExecuteCommand();
        Assert.True((await app.PostAsync("stkRoleWhArea/saveRoleWhArea", new { roleId = RoleId, warehouseIds = new[] { d.Warehouse }, whAreaIds = new[] { d.Area, d.Area2 } })).Ok);
        Assert.True((await app.PostAsync("stkRoleOwner/saveRoleOwner", new { roleId = RoleId, ownerIds = new[] { d.Owner } })).Ok);
    }

    [Fact]
    public async Task InventoryQueryShowsOnlyGrantedStockAndItsLogs()
    {
        var d = new StockData(app);
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 3, d.Loc2));
        var number = d.Db.Queryable<BdMaterial>().First(u => u.Id == d.Material).Number;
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
        Assert.True(logs.Result!["total"]!.GetValue<int>() >= 2);
    }

    [Fact]
    public async Task PushFreezeDraftsAFreezeOfTheAvailableStockOfOneWarehouse()
    {
        var d = new StockData(app);
        await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 3, d.Loc2));
        var ids = d.Db.Queryable<StkInventory>().Where(u => u.WarehouseId == d.Warehouse).Select(u => u.Id).ToList();
        var draft = await app.PostAsync("stkInventory/pushFreeze", new { ids });
        Assert.True(draft.Ok, draft.ToString());
        Assert.Equal(new[] { 10m, 3m }, draft.Result!["entries"]!.AsArray().Select(u => u!["qty"]!.GetValue<decimal>()).OrderDescending());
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
        Assert.Equal(15, daily.Result!["items"]![0]!["qty"]!.GetValue<decimal>());

        var outId = await StockData.AddBill(app, "stkOutStock", new { billType = "QTCK", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.Material, qty = 6, unitId = d.Unit, ownerId = d.Owner, srcWhAreaId = d.Area, srcWhLocId = d.Loc, destWhAreaId = d.Area2, destWhLocId = d.Loc2 } } });
        await StockData.Audit(app, "stkOutStock", outId);
        var turnover = await app.PostAsync("stkTurnoverDaysReport/page", new { page = 1, pageSize = 20, materialNumber = d.Db.Queryable<BdMaterial>().First(u => u.Id == d.Material).Number });
        Assert.True(turnover.Ok, turnover.ToString());
        var row = turnover.Result!["items"]![0]!;
        Assert.Equal((15m, 6m, "40.00%"), (row["inboundQuantity"]!.GetValue<decimal>(), row["outboundOrder"]!.GetValue<decimal>(), row["shipmentRate"]!.GetValue<string>()));
    }

    [Fact]
    public async Task ReturnLineSideBillsArePagedAndMarkedPrinted()
    {
        var d = new StockData(app);
        await Grant(d);
        var barcodeId = d.Add(new BdBarcode { Barcode = "RL" + d.Material, MaterialId = d.Material, Qty = 2, UnitId = d.Unit, WarehouseId = d.Warehouse, WhAreaId = d.Area, OwnerId = d.Owner });
        var id = d.Add(new StkReturnLineSide { BillNo = "TX" + barcodeId, DocumentStatus = DocumentStatus.Draft, CreateTime = DateTime.Now });
        d.Db.Insertable(new StkReturnLineSideEntry { Id = id, EntryId = barcodeId + 1, BarcodeId = barcodeId, MaterialId = d.Material, Qty = 2, UnitId = d.Unit }).ExecuteCommand();
        var page = await app.PostAsync("stkReturnLineSide/page", new { page = 1, pageSize = 20, barcode = "RL" + d.Material });
        Assert.True(page.Ok, page.ToString());
        Assert.Single(page.Result!["items"]!.AsArray());
        Assert.True((await app.PostAsync("stkReturnLineSide/updatePrinted", new { ids = new[] { id } })).Ok);
        Assert.Equal(PrintStatus.已打印, d.Db.Queryable<StkReturnLineSide>().First(u => u.Id == id).IsPrinted);
    }
}
