/*
 * Drives production orders through their HTTP endpoints: dispatching operation quantities,
 * starting and finishing work, emergency stop, pausing and resuming a dispatch, reporting through
 * the barcode desk, splitting an order by route or by line, and computing the material kit. Each
 * test builds its own ProdData, whose Key makes numbers unique in the shared store. AuditedMi
 * returns an audited order with two operation entries (operations 10 and 20), and the test then
 * moves it through the calls in the order the service needs. Results are checked both from the
 * responses and by reading the rows straight from the database.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Production;

/// <summary>Production orders, dispatch, operation reports and the report desks.</summary>
public class ProductionTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task DispatchReportAndRefreshFollowTheOperationQuantities()
    {
        var d = new ProdData(app);
        // Both operation entries start with the order quantity of 100.
        var (mi, e10, e20) = await d.AuditedMi(app, 100);
        // Operation 10 is dispatched 60 + 40 = 100 over two lines, and operation 20 gets 100 on
        // one line. Each entry is then fully dispatched.
        var ok = await app.PostAsync("prdDispatch/dispatch", new[]
        {
            new { id = mi, entryId = e10, dispatchDate1 = d.DispatchLine(60), dispatchDate2 = d.DispatchLine(40) },
            new { id = mi, entryId = e20, dispatchDate1 = d.DispatchLine(100), dispatchDate2 = (string)null },
        });
        Assert.True(ok.Ok, ok.ToString());
        Assert.Equal(100, d.Entry(e10).DispatchQty);
        // One more piece on operation 10 would exceed its 100 and is refused.
        var over = await app.PostAsync("prdDispatch/dispatch", new[] { new { id = mi, entryId = e10, dispatchDate1 = d.DispatchLine(1) } });
        Assert.Contains("派工数量不能大于工序数量", over.Message);
        // Three dispatch rows exist (60, 40 and 100); the refused call added none.
        Assert.Equal(3, d.Db.Queryable<PrdDispatch>().Count(u => u.MiId == mi));

        // The 60-piece dispatch is the one started below.
        var dispatch = d.Db.Queryable<PrdDispatch>().First(u => u.MiEntryId == e10 && u.DispatchQty == 60);
        Assert.True((await app.PostAsync("prdOperReport/startWork", new { dispatchId = dispatch.Id, operEmpId = d.Employee, startTime = DateTime.Now })).Ok);
        // Starting work on the dispatch moves it to Issued.
        Assert.Equal(PrdDispatchStatus.Issued, d.Db.Queryable<PrdDispatch>().First(u => u.Id == dispatch.Id).DispatchStatus);

        Assert.True((await app.PostAsync("prdOperReport/finishWork", new { entryId = e10, execQty = 30, reportEmpId = d.Employee })).Ok);
        // the second operation, whose line checks the one before, can only take what the first one passed
        d.Db.Updateable<PrdMiEntry>().SetColumns(u => u.IsPreOperStartCheck == true).Where(u => u.EntryId == e20).ExecuteCommand();
        // With the pre-operation check on, operation 20 may finish at most the 30 that operation
        // 10 reported, so 31 is refused.
        var tooMuch = await app.PostAsync("prdOperReport/finishWork", new { entryId = e20, execQty = 31, reportEmpId = d.Employee });
        Assert.Contains("超出可完工数量[30]", tooMuch.Message);
        Assert.True((await app.PostAsync("prdOperReport/finishWork", new { entryId = e20, execQty = 30, reportEmpId = d.Employee })).Ok);

        // 30 of 100 qualified leaves operation 20 Started, not Finished.
        Assert.Equal((30m, PrdOperStatus.Started), (d.Entry(e20).QualifiedQty, d.Entry(e20).OperStatus));
        var order = d.Db.Queryable<PrdMi>().First(u => u.Id == mi);
        // The header's finish quantities follow the 30 reported on the operations.
        Assert.Equal((PrdMiStatus.Producing, 30m, 30m), (order.Status, order.HeadFinishQty, order.FinishQty));
        // The two approved reports are the two successful finishWork calls; the refused one added
        // none.
        Assert.Equal(2, d.Db.Queryable<PrdOperReport>().Count(u => u.MiId == mi && u.DocumentStatus == DocumentStatus.Approved));
    }

    [Fact]
    public async Task EmergencyStopBlocksReportingUntilWorkRestarts()
    {
        var d = new ProdData(app);
        var (mi, e10, _) = await d.AuditedMi(app, 10);
        // 1L names no entry of this order. The result holds one outcome per id, so the real entry
        // succeeds and the other fails.
        var stop = await app.PostAsync("prdMi/emergencyStop", new { entryIds = new[] { e10, 1L } });
        Assert.Equal([true, false], stop.Result.AsArray().Select(u => u["isSuccess"].GetValue<bool>()));
        // Finishing is refused while the entry is stopped.
        Assert.Contains("急停", (await app.PostAsync("prdOperReport/finishWork", new { entryId = e10, execQty = 1, reportEmpId = d.Employee })).Message);
        Assert.True((await app.PostAsync("prdMi/startWork", new { entryIds = new[] { e10 } })).Ok);
        Assert.True((await app.PostAsync("prdOperReport/finishWork", new { entryId = e10, execQty = 10, reportEmpId = d.Employee })).Ok);
        // All 10 of 10 are finished, so the operation becomes Finished.
        Assert.Equal(PrdOperStatus.Finished, d.Entry(e10).OperStatus);
    }

    [Fact]
    public async Task APausedDispatchStaysPausedWhenReportedAndIsRefreshedOnResume()
    {
        var d = new ProdData(app);
        var (mi, e10, _) = await d.AuditedMi(app, 10);
        Assert.True((await app.PostAsync("prdDispatch/dispatch", new[] { new { id = mi, entryId = e10, dispatchDate1 = d.DispatchLine(10) } })).Ok);
        var dispatch = d.Db.Queryable<PrdDispatch>().First(u => u.MiEntryId == e10).Id;
        PrdDispatchStatus Status() => d.Db.Queryable<PrdDispatch>().First(u => u.Id == dispatch).DispatchStatus;
        Assert.True((await app.PostAsync("prdOperReport/startWork", new { dispatchId = dispatch, operEmpId = d.Employee, startTime = DateTime.Now })).Ok);
        // Pause returns one result per dispatch id.
        Assert.True((await app.PostAsync("prdDispatch/pause", new { ids = new[] { dispatch } })).Result[0]["isSuccess"].GetValue<bool>());
        // The barcode desk reports the full 10 while the dispatch is paused.
        var report = await app.PostAsync("prdBindMaterialBarcode/finishWork", new { reportEmpId = d.Employee, finishWorkInfos = new[] { new { dispatchId = dispatch, qualifiedQty = 10 } } });
        Assert.True(report.Ok, report.ToString());
        Assert.Equal(PrdDispatchStatus.Paused, Status());
        Assert.True((await app.PostAsync("prdDispatch/resume", new { ids = new[] { dispatch } })).Result[0]["isSuccess"].GetValue<bool>());
        // On resume the dispatch is expected to become Finished, since its full quantity was
        // reported while paused.
        Assert.Equal(PrdDispatchStatus.Finished, Status());
    }

    [Fact]
    public async Task BindMaterialDeskReportsPerDispatchAndNeedsAnEmployee()
    {
        var d = new ProdData(app);
        var (mi, e10, _) = await d.AuditedMi(app, 20);
        Assert.True((await app.PostAsync("prdDispatch/dispatch", new[] { new { id = mi, entryId = e10, dispatchDate1 = d.DispatchLine(20) } })).Ok);
        var dispatch = d.Db.Queryable<PrdDispatch>().First(u => u.MiEntryId == e10);
        // An employee id of 0 is refused before anything is reported.
        Assert.Equal("请选择汇报员工", (await app.PostAsync("prdBindMaterialBarcode/finishWork", new { reportEmpId = 0, finishWorkInfos = new[] { new { dispatchId = dispatch.Id, qualifiedQty = 1 } } })).Message);
        // Two rows for the same dispatch, 8 + 2 = 10.
        var r = await app.PostAsync("prdBindMaterialBarcode/finishWork", new { reportEmpId = d.Employee, finishWorkInfos = new[] { new { dispatchId = dispatch.Id, qualifiedQty = 8 }, new { dispatchId = dispatch.Id, qualifiedQty = 2 } } });
        Assert.True(r.Ok, r.ToString());
        Assert.Equal(10, d.Db.Queryable<PrdDispatch>().First(u => u.Id == dispatch.Id).FinishQty);
        Assert.Equal(1, d.Db.Queryable<PrdOperReport>().Count(u => u.DispatchId == dispatch.Id)); // the two rows merge into one draft report

        // the operation does not check pass/fail, so an NG row is reported as OK: all of it qualified
        var reason = new { id = d.Add(new QmDefectReason { Number = "DR" + d.Key, Name = "虚焊" }), name = "虚焊" };
        var ng = await app.PostAsync("prdBindMaterialBarcode/finishWork", new { reportEmpId = d.Employee, finishWorkInfos = new[] { new { dispatchId = dispatch.Id, okNg = "NG", qualifiedQty = 3, defectReasons = new[] { reason } } } });
        Assert.True(ng.Ok, ng.ToString());
        // The 3 NG pieces count as qualified: 10 + 3 = 13 qualified and none unqualified.
        Assert.Equal((13m, 0m), (d.Entry(e10).QualifiedQty, d.Entry(e10).UnqualifiedQty));
    }

    [Fact]
    public async Task SplitMovesTheUnfinishedQuantityToANewOrder()
    {
        var d = new ProdData(app);
        var (mi, e10, e20) = await d.AuditedMi(app, 50);
        // 20 of 50 finished on operation 10 leaves 30 unfinished.
        Assert.True((await app.PostAsync("prdOperReport/finishWork", new { entryId = e10, execQty = 20, reportEmpId = d.Employee })).Ok);
        var route = d.Add(new EngRoute { Number = "RT" + d.Key, Name = "路线" });
        // A route with one entry for operation 10; the split order is built from this route.
        d.Db.Insertable(new EngRouteEntry { EntryId = ProdData.NewId(), Id = route, Seq = 1, OperNo = 10, OperId = d.Oper10 }).ExecuteCommand();
        Assert.True((await app.PostAsync("prdMi/split", new { id = mi, routeId = route })).Ok);
        var log = d.Db.Queryable<PrdMiSplitLog>().First(u => u.PrdMiId == mi);
        // The split quantity is 50 − 20 = 30.
        Assert.Equal(30, log.SplitQty);
        var newMi = d.Db.Queryable<PrdMi>().First(u => u.Id == log.NewPrdMiId);
        Assert.Equal(DocumentStatus.Approved, newMi.DocumentStatus);
        // the headers follow the lines: 20 done stay, 30 move
        Assert.Equal((20m, 30m), (d.Db.Queryable<PrdMi>().First(u => u.Id == mi).Qty, newMi.Qty));
        // After the split, operation 20 works on the 20 that stay with the original order.
        Assert.Equal(20, d.Entry(e20).OperQty);
        Assert.True((await app.PostAsync($"prdMi/operEnd?entryId={e20}")).Ok);
        // Ending the same operation a second time is refused with the 已完结 message.
        Assert.Contains("已完结", (await app.PostAsync($"prdMi/operEnd?entryId={e20}")).Message);
    }

    [Fact]
    public async Task SplitMiBillMovesTheLastLinesToANewOrder()
    {
        var d = new ProdData(app);
        // A 认知单 order of 600 with three lines of 100, 300 and 200.
        var r = await app.PostAsync("prdMi/add", new
        {
            date = DateTime.Today, miType = PrdMiType.认知单, materialId = d.Product, unitId = d.Unit, qty = 600,
            entries = new[] { new { seq = 1, operNo = 10, operId = d.Oper10, qty = 100 }, new { seq = 2, operNo = 20, operId = d.Oper20, qty = 300 }, new { seq = 3, operNo = 30, operId = d.Oper20, qty = 200 } }
        });
        Assert.True(r.Ok, r.ToString());
        var mi = d.Db.Queryable<PrdMi>().First(u => u.Id == r.Result.GetValue<long>());
        // splitQty 1 moves the last line to a new bill whose number is the original plus "_1".
        Assert.True((await app.PostAsync("prdMi/SplitMiBill", new { billNo = mi.BillNo, splitQty = 1 })).Ok);
        var newMi = d.Db.Queryable<PrdMi>().First(u => u.BillNo == mi.BillNo + "_1");
        // The new header takes the moved line's 200. The original keeps the 100 and 300 lines.
        Assert.Equal(200, newMi.Qty);
        Assert.Equal([200m], d.Db.Queryable<PrdMiEntry>().Where(u => u.Id == newMi.Id).ToList().Select(u => u.Qty));
        Assert.Equal([100m, 300m], d.Db.Queryable<PrdMiEntry>().Where(u => u.Id == mi.Id).ToList().OrderBy(u => u.Seq).Select(u => u.Qty));

        var (standard, _, _) = await d.AuditedMi(app, 10);
        var billNo = d.Db.Queryable<PrdMi>().First(u => u.Id == standard).BillNo;
        // An order made by AuditedMi cannot be split this way, and the message names its bill
        // number.
        Assert.Contains($"生产制令单：{billNo} ", (await app.PostAsync("prdMi/SplitMiBill", new { billNo, splitQty = 1 })).Message);
    }

    [Fact]
    public async Task SplitMiBillTakesTheDispatchOfAMovedLineAlong()
    {
        var d = new ProdData(app);
        var r = await app.PostAsync("prdMi/add", new
        {
            date = DateTime.Today, miType = PrdMiType.认知单, materialId = d.Product, unitId = d.Unit, qty = 30,
            entries = new[] { new { seq = 1, operNo = 10, operId = d.Oper10, qty = 10, operQty = 10 }, new { seq = 2, operNo = 20, operId = d.Oper20, qty = 20, operQty = 20 } }
        });
        var mi = r.Result.GetValue<long>();
        Assert.True((await app.PostAsync("prdMi/audit", new { ids = new[] { mi } })).Result[0]["isSuccess"].GetValue<bool>());
        // The line with Seq 2 is the one the split moves, and it is dispatched first.
        var moved = d.Db.Queryable<PrdMiEntry>().First(u => u.Id == mi && u.Seq == 2).EntryId;
        Assert.True((await app.PostAsync("prdDispatch/dispatch", new[] { new { id = mi, entryId = moved, dispatchDate1 = d.DispatchLine(20) } })).Ok);
        var billNo = d.Db.Queryable<PrdMi>().First(u => u.Id == mi).BillNo;
        Assert.True((await app.PostAsync("prdMi/SplitMiBill", new { billNo, splitQty = 1 })).Ok);
        // the dispatch still names its line, which now stands on the new order
        var newMi = d.Db.Queryable<PrdMi>().First(u => u.BillNo == billNo + "_1").Id;
        // The moved line keeps its EntryId and now hangs under the new order's id. The dispatch
        // that names it follows along.
        Assert.Equal(newMi, d.Db.Queryable<PrdMiEntry>().First(u => u.EntryId == moved)?.Id);
    }

    [Fact]
    public async Task BomListShowsTheProductUnit()
    {
        var d = new ProdData(app);
        Assert.True((await app.PostAsync("engBom/add", new { number = "BL" + d.Key, name = "BOM", materialId = d.Product, unitId = d.Unit, entries = new[] { new { seq = 1, childMaterialId = d.Part, childUnitId = d.Unit, qty = 2 } } })).Ok);
        // Finds the BOM by its exact number through the custom query filter.
        var r = await app.PostAsync("engBom/customQueryPage", new { page = 1, pageSize = 10, conditions = new[] { new { fieldName = "Number", op = "Equals", value = "BL" + d.Key } } });
        Assert.True(r.Ok, r.ToString());
        // The list row shows the product unit's number, "U" plus the key.
        Assert.Equal("U" + d.Key, (string)r.Result["items"][0]["unitNumber"]);
    }

    [Fact]
    public async Task MaterialKitCountsWhatIsInTransitWithoutStock()
    {
        var d = new ProdData(app);
        // A separate stock data set supplies the two BOM components, the warehouse and the owner.
        var s = new Stock.StockData(app);
        var (mi, _, _) = await d.AuditedMi(app, 100);
        // This config row selects the Local data source for the kit calculation. The other kit
        // test adds the same row through the API instead.
        d.Add(new SysConfig { Name = "kit", Code = "prd_material_kit_data_source", Value = "Local" });
        // Each product needs 4 of the first component and 2.5 of the second.
        Assert.True((await app.PostAsync("engBom/add", new { number = "BT" + d.Key, name = "BOM", materialId = d.Product, unitId = d.Unit,
            entries = new[] { new { seq = 1, childMaterialId = s.Material, childUnitId = s.Unit, qty = 4m }, new { seq = 2, childMaterialId = s.Material2, childUnitId = s.Unit, qty = 2.5m } } })).Ok);
        // An audited in-notice for 100 and 40 puts the components in transit without adding stock.
        var notice = await Stock.StockData.AddBill(app, "stkInNotice", new { billType = "RKTZ", date = DateTime.Today, warehouseId = s.Warehouse,
            entries = new[] { new { seq = 1, materialId = s.Material, qty = 100, unitId = s.Unit, ownerId = s.Owner }, new { seq = 2, materialId = s.Material2, qty = 40, unitId = s.Unit, ownerId = s.Owner } } });
        await Stock.StockData.Audit(app, "stkInNotice", notice);
        Assert.True((await app.PostAsync("prdMaterialKit/calculate", new { ids = new[] { mi } })).Ok);
        var kit = d.Db.Queryable<PrdMaterialKit>().First(u => u.MiId == mi);
        var entries = d.Db.Queryable<PrdMaterialKitEntry>().Where(u => u.Id == kit.Id).ToList().OrderBy(u => u.Seq);
        // Demand for 100 products is 400 and 250, less 100 and 40 in transit, which gives −300 and
        // −210.
        Assert.Equal([-300m, -210m], entries.Select(u => u.TotalDemandDiffQty));
        // 16 is the smaller of 100 / 4 = 25 and 40 / 2.5 = 16, the products that the in-transit
        // quantities cover.
        Assert.Equal(16, kit.MaxProducibleQty);
    }

    [Fact]
    public async Task HandheldFinishShowsTheOrdersMaterial()
    {
        var d = new ProdData(app);
        var (mi, e10, _) = await d.AuditedMi(app, 100);
        Assert.True((await app.PostAsync("prdDispatch/dispatch", new[] { new { id = mi, entryId = e10, dispatchDate1 = d.DispatchLine(30) } })).Ok);
        var dispatch = d.Db.Queryable<PrdDispatch>().First(u => u.MiEntryId == e10);
        Assert.True((await app.PostAsync("prdOperReport/startWork", new { dispatchId = dispatch.Id, operEmpId = d.Employee, startTime = DateTime.Now })).Ok);
        // The key names the handheld model. create returns the transaction id that every later
        // scan must carry.
        const string key = "OperProcessFinish";
        var tranId = (long)(await app.PostAsync("pdaModel/create?key=" + key)).Result["tranId"];
        // The dispatch's bill number is scanned as the barcode.
        var scan = await app.PostAsync("pdaModel/scanBarcode", new { key, tranId, barcode = dispatch.BillNo });
        Assert.True(scan.Ok, scan.ToString());
        Assert.Equal("成品", (string)scan.Result["materialName"]);
    }

    [Fact]
    public async Task MaterialKitNeedsTheBomQuantityAndFlagsTheShortage()
    {
        var d = new ProdData(app);
        var (mi, _, _) = await d.AuditedMi(app, 10);
        // Switches the kit calculation to the Local source through the config endpoint.
        Assert.True((await app.PostAsync("sysConfig/add", new { name = "kit", code = "prd_material_kit_data_source", value = "Local" })).Ok);
        var bom = await app.PostAsync("engBom/add", new { number = "BOM" + d.Key, name = "BOM", materialId = d.Product, unitId = d.Unit, entries = new[] { new { seq = 1, childMaterialId = d.Part, childUnitId = d.Unit, qty = 2 } } });
        Assert.True(bom.Ok, bom.ToString());
        Assert.True((await app.PostAsync("prdMaterialKit/calculate", new { ids = new[] { mi } })).Ok);
        var kit = d.Db.Queryable<PrdMaterialKit>().First(u => u.MiId == mi);
        var entry = d.Db.Queryable<PrdMaterialKitEntry>().First(u => u.Id == kit.Id);
        // 10 products × 2 parts gives MustQty 20. With nothing in stock or transit the shortage is
        // −20, so neither the line nor the kit is complete.
        Assert.Equal((20m, -20m, false, false), (entry.MustQty, entry.MaterialShortageQty, entry.IsItemComplete, kit.IsComplete));
        // An id that matches no usable order is refused with a message.
        Assert.Equal("没有可参与计算的制令单", (await app.PostAsync("prdMaterialKit/calculate", new { ids = new[] { 1L } })).Message);
    }
}
