/*
 * Checks the stock bills that move inventory when audited and take it back when un-audited:
 * in-stock, out-stock, transfer, adjustment, batch adjust, owner transfer, freeze and assembly.
 * Each test builds fresh basic data with StockData, seeds stock through an audited in-stock where
 * it needs some, and posts and audits a bill through the HTTP routes. It then sums the inventory
 * rows at a location with StockData.Stock to check quantity, lock and freeze. Several tests also
 * check refusals: lines the saving rules forbid, a second audit, taking more than is on hand, and
 * frozen stock leaving.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Stock;

/// <summary>The stock bills that move inventory when they are audited, and take it back on un-audit.</summary>
public class StockBillTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// Books two lines, re-audits, un-audits, and checks the rollback log.
    /// </summary>
    [Fact]
    public async Task InStockAuditBooksStockAndUnAuditTakesItBack()
    {
        var d = new StockData(app);
        // The two lines go to different locations, Loc in Area and Loc2 in Area2.
        var id = await d.StockIn(app, (d.Material, 10, d.Loc), (d.Material2, 4, d.Loc2));
        Assert.Equal(10, d.Stock(d.Material, d.Loc).Qty);
        Assert.Equal(4, d.Stock(d.Material2, d.Loc2).Qty);

        // The route call itself is Ok, but the per-id result of auditing an audited bill is a
        // failure.
        Assert.False((await StockData.Exec(app, "stkInStock/audit", id)).IsSuccess);
        var (ok, message) = await StockData.Exec(app, "stkInStock/unAudit", id);
        Assert.True(ok, message);
        // Un-audit takes the 10 back out of Loc.
        Assert.Equal(0, d.Stock(d.Material, d.Loc).Qty);
        // Un-audit leaves a rollback log row that names the bill.
        Assert.True(d.Db.Queryable<StkInventoryLogRollback>().Any(u => u.RelBillId == id));
    }

    /// <summary>
    /// Each bad save is posted directly, since AddBill would fail the test on a refusal.
    /// </summary>
    [Fact]
    public async Task SavingRejectsLinesTheRulesForbid()
    {
        var d = new StockData(app);
        // A quantity of 0 is refused.
        var noQty = await app.PostAsync("stkInStock/add", new { billType = "QTRK", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.Material, qty = 0, unitId = d.Unit, ownerId = d.Owner, destWhAreaId = d.Area, destWhLocId = d.Loc } } });
        Assert.False(noQty.Ok);
        Assert.Contains("数量必须大于0", noQty.Message);
        // A batch-managed material without a batchNo is refused.
        var noBatch = await app.PostAsync("stkInStock/add", new { billType = "QTRK", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.BatchMaterial, qty = 1, unitId = d.Unit, ownerId = d.Owner, destWhAreaId = d.Area, destWhLocId = d.Loc } } });
        Assert.Contains("批号不能为空", noBatch.Message);
        // An unknown bill type with no entries is refused with a message that names it.
        var badType = await app.PostAsync("stkInStock/add", new { billType = "NOPE", date = DateTime.Today, warehouseId = d.Warehouse });
        Assert.Contains("NOPE", badType.Message);
    }

    /// <summary>
    /// Checks the stock test on audit, shipping on audit, and where the stock stands after
    /// cancelShip.
    /// </summary>
    [Fact]
    public async Task OutStockLocksOnAuditShipsAndCannotTakeMoreThanStock()
    {
        var d = new StockData(app);
        await d.StockIn(app, (d.Material, 10, d.Loc));
        // Bill(qty) builds a QTCK out-stock of one line from Loc to Loc2.
        object Bill(decimal qty) => new
        {
            billType = "QTCK", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.Material, qty, unitId = d.Unit, ownerId = d.Owner,
                srcWhAreaId = d.Area, srcWhLocId = d.Loc, destWhAreaId = d.Area2, destWhLocId = d.Loc2 } },
        };
        // Saving 11 against 10 on hand succeeds; the stock check comes at audit.
        var tooMuch = await StockData.AddBill(app, "stkOutStock", Bill(11));
        var (ok, message) = await StockData.Exec(app, "stkOutStock/audit", tooMuch);
        Assert.False(ok);
        Assert.Contains("库存数量不足", message);
        // A refused audit leaves the 10 untouched.
        Assert.Equal(10, d.Stock(d.Material, d.Loc).Qty);

        var id = await StockData.AddBill(app, "stkOutStock", Bill(6));
        await StockData.Audit(app, "stkOutStock", id); // the bill type has no extension row yet: auto ship is on by default
        // The audited 6 leaves Loc, 10 − 6 = 4, and nothing is booked at Loc2 after the ship.
        Assert.Equal(4, d.Stock(d.Material, d.Loc).Qty);
        Assert.Equal((0m, 0m, 0m), d.Stock(d.Material, d.Loc2));
        (ok, message) = await StockData.Exec(app, "stkOutStock/cancelShip", id);
        Assert.True(ok, message);
        // cancelShip puts the 6 at Loc2 as both quantity and lock.
        Assert.Equal((6m, 6m, 0m), d.Stock(d.Material, d.Loc2));
    }

    /// <summary>
    /// Moves 3 of 8 from Loc to Loc2 and checks both ends.
    /// </summary>
    [Fact]
    public async Task TransferMovesStockBetweenLocations()
    {
        var d = new StockData(app);
        await d.StockIn(app, (d.Material, 8, d.Loc));
        var id = await StockData.AddBill(app, "stkTransfer", new
        {
            billType = "DBD", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.Material, qty = 3, unitId = d.Unit, ownerId = d.Owner,
                srcWhAreaId = d.Area, srcWhLocId = d.Loc, destWhAreaId = d.Area2, destWhLocId = d.Loc2 } },
        });
        await StockData.Audit(app, "stkTransfer", id);
        // 8 − 3 = 5 stays and 3 arrives.
        Assert.Equal(5, d.Stock(d.Material, d.Loc).Qty);
        Assert.Equal(3, d.Stock(d.Material, d.Loc2).Qty);
    }

    /// <summary>
    /// Sets the direction of the KCTZCK type through its extension, then books one adjustment of
    /// each type.
    /// </summary>
    [Fact]
    public async Task AdjustmentFollowsTheDirectionOfItsBillType()
    {
        var d = new StockData(app);
        await d.StockIn(app, (d.Material, 5, d.Loc));
        var outType = d.Db.Queryable<StkBillType>().First(u => u.EntityName == "StkAdjustment" && u.Number == "KCTZCK");
        // Reading the extension must succeed before the type has any saved setting.
        var ext = await app.GetAsync("stkBillTypeExt/getExtStkAdjustment", new { id = outType.Id });
        Assert.True(ext.Ok, ext.ToString());
        // The setting is saved as a JSON string on the type's Id.
        var ext2 = await app.PostAsync("stkBillTypeExt/save", new { id = outType.Id, settingJson = "{\"Direction\":1}" });
        Assert.True(ext2.Ok, ext2.ToString());
        // Starting from 5, KCTZRK adds 7 and KCTZCK takes 2: 5 + 7 − 2 = 10.
        foreach (var (type, qty) in new[] { ("KCTZRK", 7m), ("KCTZCK", 2m) })
        {
            var id = await StockData.AddBill(app, "stkAdjustment", new { billType = type, date = DateTime.Today, warehouseId = d.Warehouse, entries = new[] { d.Line(1, d.Material, qty, d.Loc) } });
            await StockData.Audit(app, "stkAdjustment", id);
        }
        Assert.Equal(10, d.Stock(d.Material, d.Loc).Qty);
    }

    /// <summary>
    /// Moves 4 of batch B1 into B2 at the same location.
    /// </summary>
    [Fact]
    public async Task BatchAdjustMovesStockToTheNewBatch()
    {
        var d = new StockData(app);
        // The in-stock gives batch B1 9 units at Loc.
        var inId = await StockData.AddBill(app, "stkInStock", new { billType = "QTRK", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.BatchMaterial, batchNo = "B1", qty = 9, unitId = d.Unit, ownerId = d.Owner, destWhAreaId = d.Area, destWhLocId = d.Loc } } });
        await StockData.Audit(app, "stkInStock", inId);
        var id = await StockData.AddBill(app, "stkBatchAdjust", new { billType = "PCTZ", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.BatchMaterial, srcBatchNo = "B1", destBatchNo = "B2", qty = 4, unitId = d.Unit, ownerId = d.Owner, whAreaId = d.Area, whLocId = d.Loc } } });
        await StockData.Audit(app, "stkBatchAdjust", id);
        // Stock filters by batch number: B1 keeps 9 − 4 = 5 and B2 gets 4.
        Assert.Equal(5, d.Stock(d.BatchMaterial, d.Loc, batchNo: "B1").Qty);
        Assert.Equal(4, d.Stock(d.BatchMaterial, d.Loc, batchNo: "B2").Qty);
    }

    /// <summary>
    /// Moves 2 of 6 from Owner to Owner2 at the same location.
    /// </summary>
    [Fact]
    public async Task OwnerTransferMovesStockToTheOtherOwner()
    {
        var d = new StockData(app);
        await d.StockIn(app, (d.Material, 6, d.Loc));
        var id = await StockData.AddBill(app, "stkOwnerTransfer", new { billType = "HZZH", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.Material, qty = 2, unitId = d.Unit, srcOwnerId = d.Owner, destOwnerId = d.Owner2, whAreaId = d.Area, whLocId = d.Loc } } });
        await StockData.Audit(app, "stkOwnerTransfer", id);
        // Stock filters by owner: Owner keeps 6 − 4 … 6 − 2 = 4 and Owner2 gets 2.
        Assert.Equal(4, d.Stock(d.Material, d.Loc, d.Owner).Qty);
        Assert.Equal(2, d.Stock(d.Material, d.Loc, d.Owner2).Qty);
    }

    /// <summary>
    /// Freezes 4 of 6, shows that frozen stock blocks a transfer, then unfreezes by entry id.
    /// </summary>
    [Fact]
    public async Task FreezeHoldsStockUntilUnfrozen()
    {
        var d = new StockData(app);
        await d.StockIn(app, (d.Material, 6, d.Loc));
        var id = await StockData.AddBill(app, "stkFreeze", new { billType = "KCDJD", date = DateTime.Today, warehouseId = d.Warehouse, entries = new[] { d.Line(1, d.Material, 4, d.Loc) } });
        await StockData.Audit(app, "stkFreeze", id);
        // The freeze changes neither quantity nor lock; FreezeQty is 4.
        Assert.Equal((6m, 0m, 4m), d.Stock(d.Material, d.Loc));
        // frozen stock cannot leave: 6 in stock, 4 frozen, 3 asked for
        var outId = await StockData.AddBill(app, "stkTransfer", new { billType = "DBD", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.Material, qty = 3, unitId = d.Unit, ownerId = d.Owner, srcWhAreaId = d.Area, srcWhLocId = d.Loc, destWhAreaId = d.Area2, destWhLocId = d.Loc2 } } });
        // Only 6 − 4 = 2 is free, so auditing the transfer of 3 fails.
        Assert.False((await StockData.Exec(app, "stkTransfer/audit", outId)).IsSuccess);
        var entryId = d.Db.Queryable<StkFreezeEntry>().First(u => u.Id == id).EntryId;
        // unFreeze takes entry ids, not bill ids.
        var r = await app.PostAsync("stkFreeze/unFreeze", new { entryIds = new[] { entryId } });
        Assert.True(r.Ok, r.ToString());
        Assert.Equal((6m, 0m, 0m), d.Stock(d.Material, d.Loc));
        // The unfrozen entry's status is checked against the enum member as it is named.
        Assert.Equal(StkFreezeEntryStatus.已解冻, d.Db.Queryable<StkFreezeEntry>().First(u => u.EntryId == entryId).EntryStatus);
    }

    /// <summary>
    /// Copies a saved, unaudited freeze, audits the copy, and unfreezes the copy's entry.
    /// </summary>
    [Fact]
    public async Task ACopiedFreezeCanBeUnfrozen()
    {
        var d = new StockData(app);
        await d.StockIn(app, (d.Material, 6, d.Loc));
        var id = await StockData.AddBill(app, "stkFreeze", new { billType = "KCDJD", date = DateTime.Today, warehouseId = d.Warehouse, entries = new[] { d.Line(1, d.Material, 4, d.Loc) } });
        // The copyForEdit JSON is posted back unchanged as a new bill.
        var copyId = await StockData.AddBill(app, "stkFreeze", (await app.GetAsync("stkFreeze/copyForEdit", new { id })).Result!);
        await StockData.Audit(app, "stkFreeze", copyId);
        var r = await app.PostAsync("stkFreeze/unFreeze", new { entryIds = new[] { d.Db.Queryable<StkFreezeEntry>().First(u => u.Id == copyId).EntryId } });
        Assert.True(r.Ok, r.ToString());
        // All of the 6 is free again after the unfreeze.
        Assert.Equal((6m, 0m, 0m), d.Stock(d.Material, d.Loc));
    }

    /// <summary>
    /// Assembles 1 of Material from 4 of Material2 held in the line's subEntries.
    /// </summary>
    [Fact]
    public async Task AssemblyBooksTheProductInAndTheComponentsOut()
    {
        var d = new StockData(app);
        await d.StockIn(app, (d.Material2, 10, d.Loc));
        var id = await StockData.AddBill(app, "stkAssembledApp", new
        {
            billType = "ZZD", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.Material, qty = 1, unitId = d.Unit, ownerId = d.Owner, whAreaId = d.Area, whLocId = d.Loc,
                subEntries = new[] { d.Line(1, d.Material2, 4, d.Loc) } } },
        });
        await StockData.Audit(app, "stkAssembledApp", id);
        Assert.Equal(1, d.Stock(d.Material, d.Loc).Qty);
        // Material gains 1 at Loc, and Material2 drops from 10 to 10 − 4 = 6.
        Assert.Equal(6, d.Stock(d.Material2, d.Loc).Qty);
    }

    /// <summary>
    /// Checks that shipping is refused while shipped and allowed again after cancelShip, then edits
    /// remarks on the audited bill.
    /// </summary>
    [Fact]
    public async Task OutStockShipsOnceAndKeepsEditedRemarks()
    {
        var d = new StockData(app);
        await d.StockIn(app, (d.Material, 10, d.Loc));
        var id = await StockData.AddBill(app, "stkOutStock", new { billType = "QTCK", date = DateTime.Today, warehouseId = d.Warehouse,
            entries = new[] { new { seq = 1, materialId = d.Material, qty = 4, unitId = d.Unit, ownerId = d.Owner, srcWhAreaId = d.Area, srcWhLocId = d.Loc, destWhAreaId = d.Area2, destWhLocId = d.Loc2 } } });
        await StockData.Audit(app, "stkOutStock", id);
        Assert.False((await StockData.Exec(app, "stkOutStock/ship", id)).IsSuccess); // shipped on audit already
        Assert.True((await StockData.Exec(app, "stkOutStock/cancelShip", id)).IsSuccess);
        Assert.True((await StockData.Exec(app, "stkOutStock/ship", id)).IsSuccess);
        // After shipping again, Loc holds 10 − 4 = 6 and Loc2 holds nothing.
        Assert.Equal((6m, (0m, 0m, 0m)), (d.Stock(d.Material, d.Loc).Qty, d.Stock(d.Material, d.Loc2)));

        // The whole bill is fetched, its header memo and first line memo edited, and the bill
        // posted back to modifyRemarks.
        var bill = (await app.GetAsync("stkOutStock/get", new { id })).Result!;
        bill["memo"] = "改备注";
        bill["entries"]![0]!["entryMemo"] = "行备注";
        Assert.True((await app.PostAsync("stkOutStock/modifyRemarks", bill)).Ok);
        Assert.Equal(("改备注", "行备注"), (d.Db.Queryable<StkOutStock>().First(u => u.Id == id).Memo, d.Db.Queryable<StkOutStockEntry>().First(u => u.Id == id).EntryMemo));
    }

    /// <summary>
    /// pushOutNotice from an in-stock is refused with code StkInStock1002 until the QTRK type's
    /// extension sets AllowReturn.
    /// </summary>
    [Fact]
    public async Task InStockPushesAReturnNoticeOnlyWhenItsTypeAllowsReturns()
    {
        var d = new StockData(app);
        var id = await d.StockIn(app, (d.Material, 5, d.Loc), (d.Material2, 2, d.Loc2));
        Assert.Contains("StkInStock1002", (await app.PostAsync("stkInStock/pushOutNotice", new { id })).Message);
        var type = d.Db.Queryable<StkBillType>().First(u => u.EntityName == "StkInStock" && u.Number == "QTRK");
        Assert.True((await app.PostAsync("stkBillTypeExt/save", new { id = type.Id, settingJson = "{\"AllowReturn\":true}" })).Ok);
        var notice = await app.PostAsync("stkInStock/pushOutNotice", new { id });
        Assert.True(notice.Ok, notice.ToString());
        // The pushed notice carries one line per in-stock line, 5 and 2; they are sorted because
        // their order is not checked.
        Assert.Equal(new[] { 5m, 2m }, notice.Result!["entries"]!.AsArray().Select(u => u!["qty"]!.GetValue<decimal>()).OrderDescending());
    }
}
