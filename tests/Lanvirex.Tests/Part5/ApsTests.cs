using Lanvirex.Core.Entity;
using Xunit;

namespace Lanvirex.Tests.Part5;

/// <summary>Scheduling production orders on lines by working days and shift minutes.</summary>
public class ApsTests(AppFactory app) : IClassFixture<AppFactory>
{
    private async Task<(ProdData d, long mi, long line1, long line2)> Setup()
    {
        var d = new ProdData(app);
        var line1 = d.Add(new PrdLine { Number = "L1" + d.Key, Name = "一线", ShiftDuration = 8 });
        var line2 = d.Add(new PrdLine { Number = "L2" + d.Key, Name = "二线", ShiftDuration = 8 });
        var bind = await app.PostAsync("apsMaterialLine/bindLineList", new
        {
            materialId = d.Product,
            apsMaterialLineList = new[] { new { lineId = line1, workingMinutes = 10, linePriority = 1 }, new { lineId = line2, workingMinutes = 12, linePriority = 2 } }
        });
        Assert.True(bind.Ok, bind.ToString());
        Assert.True((await app.PostAsync("apsWorkTime/addEvent", Enumerable.Range(0, 20).Select(i => new { curDate = DateTime.Today.AddDays(i) }))).Ok);
        Assert.True((await app.PostAsync("apsIndexService/saveApsSetting", new { isMoveToDay = true, earlyRiskDays = 3, earlyDays = 1 })).Ok);
        var (mi, _, _) = await d.AuditedMi(app, 100);
        return (d, mi, line1, line2);
    }

    [Fact]
    public async Task OrderScheduleFillsShiftsDayByDayOnTheFirstLine()
    {
        var (d, mi, line1, _) = await Setup();
        var r = await app.PostAsync("apsIndexService/orderSchedule", new { miIds = new[] { mi } });
        Assert.True(r.Ok, r.ToString());
        var entries = d.Db.Queryable<ApsMiEntry>().Where(u => u.LineId == line1).ToList().OrderBy(u => u.Date).ToList();
        // 480 minutes a day at 10 minutes a piece: 48 + 48 + 4
        Assert.Equal([48, 48, 4], entries.Select(u => u.Qty));
        Assert.Equal(DateTime.Today, entries[0].Date);
        Assert.True(d.Db.Queryable<PrdMi>().First(u => u.Id == mi).IsApsGenerated);
        Assert.Equal("制令单已全部排程", (await app.PostAsync("apsIndexService/orderSchedule", new { miIds = new[] { mi } })).Message);

        // the gantt shows every line's schedule in the store (the class's other test schedules too)
        var gantt = await app.PostAsync("apsIndexService/getGantt");
        Assert.Equal(3, gantt.Result["events"].AsArray().Count(u => u["lineId"].GetValue<long>() == line1));
    }

    [Fact]
    public async Task EntryReportListsTheScheduledDaysOfAnOrder()
    {
        var (d, mi, _, _) = await Setup();
        Assert.True((await app.PostAsync("apsIndexService/orderSchedule", new { miIds = new[] { mi } })).Ok);
        var r = await app.PostAsync("apsMiEntryReport/page", new { materialNumber = "P" + d.Key, page = 1, pageSize = 10 });
        Assert.True(r.Ok, r.ToString());
        Assert.Equal([48m, 48m, 4m], r.Result["items"].AsArray().Select(u => u["qty"].GetValue<decimal>()));
        Assert.All(r.Result["items"].AsArray(), u => Assert.Equal(0m, u["totalFinishQty"].GetValue<decimal>()));
    }

    [Fact]
    public async Task DropChecksTheLineCapacityAndCancelRemovesTheSchedule()
    {
        var (d, mi, line1, line2) = await Setup();
        Assert.True((await app.PostAsync("apsIndexService/orderSchedule", new { miIds = new[] { mi } })).Ok);
        var first = d.Db.Queryable<ApsMiEntry>().Where(u => u.LineId == line1).ToList().OrderBy(u => u.Date).First();
        object Drop(int qty) => new { apsMiEntryId = first.Id, miId = mi, newLineId = line2, newDate = DateTime.Today.AddDays(5), qty };
        Assert.Equal("产线[二线]不足排下数量[48],可排数量为[40]", (await app.PostAsync("apsIndexService/drop", Drop(48))).Message);
        Assert.True((await app.PostAsync("apsIndexService/drop", Drop(40))).Ok);
        var moved = d.Db.Queryable<ApsMiEntry>().First(u => u.Id == first.Id);
        Assert.Equal((line2, 40, 480), (moved.LineId, moved.Qty, moved.TotalWorkingMinutes));

        var version = await app.PostAsync("apsMiVersionService/save", new { version = "V1" });
        Assert.True((await app.PostAsync("apsIndexService/delSchedule", new { miIds = new[] { mi } })).Ok);
        Assert.Equal(0, d.Db.Queryable<ApsMiEntry>().Count(u => u.LineId == line1 || u.LineId == line2));
        Assert.True((await app.PostAsync("apsMiVersionService/reset", new { id = version.Result.GetValue<long>() })).Ok);
        Assert.Equal(3, d.Db.Queryable<ApsMiEntry>().Count(u => u.LineId == line1 || u.LineId == line2));
    }
}
