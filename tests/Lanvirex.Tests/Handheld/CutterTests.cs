/*
 * Books cutting tools in, out and back on the CutterIn and CutterOut screens. Setup gives the
 * fixed role access to the stock data's warehouse areas and ensures that bill-number rules exist.
 * It also adds two fresh tools and an employee. Each test then scans a location code of the form
 * CK<area number>|CW<location number> and tool numbers, picks head fields and submits. Finally it
 * reads EngCutter, and sometimes PrdCutterOutEntry, to check location, status, order and used
 * lifespan. finishWork reports on a work-order operation feed the parts count that a returning
 * tool carries.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Tests.Stock;
using Lanvirex.Tests.Production;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Cutting tools on the handheld: booked into a scanned location (CK..|CW..), then handed out for a work order.</summary>
public class CutterTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// Synchronous, so the HTTP call blocks with GetAwaiter().GetResult(). The role link and the
    /// code rules are created only when missing, because the AppFactory and its database are shared
    /// by every test in the class.
    /// </summary>
    private (StockData D, List<long> Tools, long Employee) Setup()
    {
        var d = new StockData(app);
        const long roleId = 1300000000102, userId = 1300000000111;
        if (!d.Db.Queryable<SysUserRole>().Any(u => u.UserId == userId && u.RoleId == roleId))
            d.Add(new SysUserRole { UserId = userId, RoleId = roleId });
        // Grants the role both areas of the stock data's warehouse. The scanned CK/CW locations in
        // the tests are in these areas.
        app.PostAsync("stkRoleWhArea/saveRoleWhArea", new { roleId, warehouseIds = new[] { d.Warehouse }, whAreaIds = new[] { d.Area, d.Area2 } }).GetAwaiter().GetResult();
        foreach (var entity in new[] { "PrdCutterIn", "PrdCutterOut" })
            if (!d.Db.Queryable<SysCodeRule>().Any(u => u.Number == entity + "_BillNo"))
            {
                var ruleId = d.Add(new SysCodeRule { Number = entity + "_BillNo", Name = entity, EntityName = entity });
                // The rule entry reuses the rule's id as Id, which ties it to the rule. A single
                // serial element of length 4 makes up the bill number.
                d.Db.Insertable(new SysCodeRuleEntry { Id = ruleId, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 1, ElementType = ElementType.Serial, Length = 4 }).ExecuteCommand();
            }
        // Each tool number comes from PdaModelClient.Code("T"), and d.Add returns the new row's
        // id, so Tools holds ids rather than numbers.
        var tools = new[] { PdaModelClient.Code("T"), PdaModelClient.Code("T") }.Select(n => d.Add(new EngCutter { Number = n, Name = "铣刀" })).ToList();
        return (d, tools, d.Add(new BdEmployee { Number = PdaModelClient.Code("E"), Name = "张三" }));
    }

    /// <summary>
    /// Tools are scanned by number, so the id is turned back into EngCutter.Number.
    /// </summary>
    private string Number(StockData d, long id) => d.Db.Queryable<EngCutter>().First(r => r.Id == id).Number;

    [Fact]
    public async Task ScannedToolsAreBookedIntoTheScannedLocation()
    {
        var (d, tools, employee) = Setup();
        var area = d.Db.Queryable<BdWhArea>().First(r => r.Id == d.Area);
        var loc = d.Db.Queryable<BdWhLoc>().First(r => r.Id == d.Loc);

        var pda = new PdaModelClient(app, "CutterIn");
        await pda.Open();
        // A tool scanned before any location is refused, and a location code whose CW part does
        // not match a location is refused with Pda1043.
        Assert.Contains("请先扫描", (await pda.Scan(Number(d, tools[0]))).Message);
        Assert.Contains("Pda1043", (await pda.Scan($"CK{area.Number}|CWNOPE")).Message);
        await pda.Scan($"CK{area.Number}|CW{loc.Number}");
        await pda.Scan(Number(d, tools[0]));
        // The repeated tool is refused without being added again, so the list reaches 2 only when
        // the second tool is scanned.
        Assert.Contains("已扫描", (await pda.Scan(Number(d, tools[0]))).Message);
        Assert.Equal(2, (await pda.Scan(Number(d, tools[1]))).Result["cutters"].AsArray().Count);
        // Submit is refused until an employee is picked for head.Employee.
        Assert.Contains("入库人", (await pda.Submit()).Message);
        await pda.Select("head.Employee", $"{employee}");

        var submit = await pda.Submit();
        Assert.True(submit.Ok, submit.ToString());
        Assert.All(tools, id => Assert.Equal(d.Loc, d.Db.Queryable<EngCutter>().First(r => r.Id == id).WhLocId));
    }

    [Fact]
    public async Task ToolsInStockAreHandedOutForAWorkOrder()
    {
        var (d, tools, employee) = Setup();
        // Only tools[0] gets an area and a location, so tools[1] counts as not in stock on the out
        // screen.
        d.Db.Updateable<EngCutter>().SetColumns(r => new EngCutter { WhAreaId = d.Area, WhLocId = d.Loc }).Where(r => r.Id == tools[0]).ExecuteCommand();
        var order = PdaModelClient.Code("SO");
        d.Add(new PrdMi { BillNo = PdaModelClient.Code("MI"), OrderBillNo = order });

        var pda = new PdaModelClient(app, "CutterOut");
        await pda.Open();
        Assert.Contains("不在库", (await pda.Scan(Number(d, tools[1]))).Message);
        await pda.Scan(Number(d, tools[0]));
        await pda.Select("head.Employee", $"{employee}");
        Assert.Equal(order, (string)(await pda.Select("head.OrderBillNo", order)).Result["headCells"]["OrderBillNo"]);

        var submit = await pda.Submit();
        Assert.True(submit.Ok, submit.ToString());
        var tool = d.Db.Queryable<EngCutter>().First(r => r.Id == tools[0]);
        Assert.Equal((EngCutterStatus.OutStock, order), (tool.CutterStatus, tool.OrderBillNo));
    }

    [Fact]
    public async Task AToolHandedOutLeavesStockAndComesBackWithThePartsMadeForItsOrder()
    {
        var (d, tools, employee) = Setup();
        var p = new ProdData(app);
        // AuditedMi builds an audited work order for 100 and returns its id and the entry e10 used
        // for the operation report. Its order number is then overwritten with a fresh code so that
        // the order lookup can find it.
        var (mi, e10, _) = await p.AuditedMi(app, 100);
        var order = PdaModelClient.Code("SO");
        d.Db.Updateable<PrdMi>().SetColumns(r => new PrdMi { OrderBillNo = order }).Where(r => r.Id == mi).ExecuteCommand();
        d.Db.Updateable<EngCutter>().SetColumns(r => new EngCutter { WhAreaId = d.Area, WhLocId = d.Loc }).Where(r => r.Id == tools[0]).ExecuteCommand();

        var pda = new PdaModelClient(app, "CutterOut");
        await pda.Open();
        await pda.Scan(Number(d, tools[0]));
        await pda.Select("head.Employee", $"{employee}");
        Assert.Equal(order, (string)(await pda.Lookup("head.OrderBillNo", order)).Result[0]["key"]);
        await pda.Select("head.OrderBillNo", order);
        await pda.Select("head.Oper", $"{p.Oper10}");
        Assert.True((await pda.Submit()).Ok);
        // After hand-out, the tool's WhLocId is cleared, while the out entry keeps d.Loc as the
        // location it left from.
        Assert.Null(d.Db.Queryable<EngCutter>().First(r => r.Id == tools[0]).WhLocId);
        Assert.Equal(d.Loc, d.Db.Queryable<PrdCutterOutEntry>().First(r => r.CutterId == tools[0]).WhLocId);
        await pda.Open();
        Assert.Contains("不在库", (await pda.Scan(Number(d, tools[0]))).Message);

        // Reporting 30 parts on e10 while the tool is out gives the count that the return screen
        // shows for it.
        Assert.True((await app.PostAsync("prdOperReport/finishWork", new { entryId = e10, execQty = 30, reportEmpId = employee })).Ok);
        var back = new PdaModelClient(app, "CutterIn");
        await back.Open();
        await back.Scan($"CK{d.Db.Queryable<BdWhArea>().First(r => r.Id == d.Area).Number}|CW{d.Db.Queryable<BdWhLoc>().First(r => r.Id == d.Loc).Number}");
        // The returned tool shows "30", and after submit it is back at d.Loc with LifespanUse 30.
        Assert.Equal("30", (string)(await back.Scan(Number(d, tools[0]))).Result["cutters"][0]["value"]);
        await back.Select("head.Employee", $"{employee}");
        Assert.True((await back.Submit()).Ok);
        var tool = d.Db.Queryable<EngCutter>().First(r => r.Id == tools[0]);
        Assert.Equal(((long?)d.Loc, 30m), (tool.WhLocId, tool.LifespanUse));
    }

    [Fact]
    public async Task AToolComingBackCountsThePartsOfEachOperationOnce()
    {
        var (d, tools, employee) = Setup();
        var p = new ProdData(app);
        var (mi, e10, _) = await p.AuditedMi(app, 100);
        var order = PdaModelClient.Code("SO");
        d.Db.Updateable<PrdMi>().SetColumns(r => new PrdMi { OrderBillNo = order }).Where(r => r.Id == mi).ExecuteCommand();
        // The tool is marked as out directly, with the order, operation Oper10 and an OutboundDate
        // one minute before the reports that follow.
        d.Db.Updateable<EngCutter>().SetColumns(r => new EngCutter { OrderBillNo = order, OperId = p.Oper10, OutboundDate = DateTime.Now.AddMinutes(-1) }).Where(r => r.Id == tools[0]).ExecuteCommand();
        foreach (var qty in new[] { 30, 20 })
            Assert.True((await app.PostAsync("prdOperReport/finishWork", new { entryId = e10, execQty = qty, reportEmpId = employee })).Ok);

        var back = new PdaModelClient(app, "CutterIn");
        await back.Open();
        await back.Scan($"CK{d.Db.Queryable<BdWhArea>().First(r => r.Id == d.Area).Number}|CW{d.Db.Queryable<BdWhLoc>().First(r => r.Id == d.Loc).Number}");
        // Two reports of 30 and 20 on the same operation give 30 + 20 = 50 in the tool's value
        // cell.
        Assert.Equal("50", (string)(await back.Scan(Number(d, tools[0]))).Result["cutters"][0]["value"]);
    }

    [Fact]
    public async Task ANewToolScreenOpensWithItsTitleAndDate()
    {
        var show = (await new PdaModelClient(app, "CutterIn").Open()).Result["show"];
        // Opening a new screen returns its title and today's date formatted as yyyy-MM-dd in
        // headCells.billDate.
        Assert.Equal(("刀具入库", DateTime.Today.ToString("yyyy-MM-dd")), ((string)show["title"], (string)show["headCells"]["billDate"]));
    }
}
