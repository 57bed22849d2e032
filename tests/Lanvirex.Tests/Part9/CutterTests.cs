using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Tests.Part4;
using Xunit;

namespace Lanvirex.Tests.Part9;

/// <summary>Cutting tools on the handheld: a scanned location (CK..|CW..) and tools make an audited tool in-stock bill.</summary>
public class CutterTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task ScannedToolsAreBookedIntoTheScannedLocation()
    {
        var d = new StockData(app);
        const long roleId = 1300000000102, userId = 1300000000111;
        if (!d.Db.Queryable<SysUserRole>().Any(u => u.UserId == userId && u.RoleId == roleId))
            d.Add(new SysUserRole { UserId = userId, RoleId = roleId });
        await app.PostAsync("stkRoleWhArea/saveRoleWhArea", new { roleId, warehouseIds = new[] { d.Warehouse }, whAreaIds = new[] { d.Area, d.Area2 } });
        if (!d.Db.Queryable<SysCodeRule>().Any(u => u.Number == "PrdCutterIn_BillNo"))
        {
            var ruleId = d.Add(new SysCodeRule { Number = "PrdCutterIn_BillNo", Name = "刀具入库", EntityName = "PrdCutterIn" });
            d.Db.Insertable(new SysCodeRuleEntry { Id = ruleId, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 1, ElementType = ElementType.Serial, Length = 4 }).ExecuteCommand();
        }
        var area = d.Db.Queryable<BdWhArea>().First(r => r.Id == d.Area);
        var loc = d.Db.Queryable<BdWhLoc>().First(r => r.Id == d.Loc);
        var tools = new[] { Pda9.Code("T"), Pda9.Code("T") }.Select(n => d.Add(new EngCutter { Number = n, Name = "铣刀" })).ToList();
        var employee = d.Add(new BdEmployee { Number = Pda9.Code("E"), Name = "张三" });
        string Number(long id) => d.Db.Queryable<EngCutter>().First(r => r.Id == id).Number;

        var pda = new Pda9(app, "CutterIn");
        await pda.Open();
        Assert.Contains("请先扫描", (await pda.Scan(Number(tools[0]))).Message);
        Assert.Contains("Pda1043", (await pda.Scan($"CK{area.Number}|CWNOPE")).Message);
        await pda.Scan($"CK{area.Number}|CW{loc.Number}");
        await pda.Scan(Number(tools[0]));
        Assert.Contains("已扫描", (await pda.Scan(Number(tools[0]))).Message);
        Assert.Equal(2, (await pda.Scan(Number(tools[1]))).Result["cutters"].AsArray().Count);
        Assert.Contains("入库人", (await pda.Submit()).Message);
        await pda.Select("head.Employee", $"{employee}");

        var submit = await pda.Submit();
        Assert.True(submit.Ok, submit.ToString());
        Assert.All(tools, id => Assert.Equal(d.Loc, d.Db.Queryable<EngCutter>().First(r => r.Id == id).WhLocId));
    }
}
