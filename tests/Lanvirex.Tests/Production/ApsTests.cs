using Lanvirex.Core.Entity;
using Xunit;

namespace Lanvirex.Tests.Production;

/// <summary>Scheduling production orders on lines by working days and shift minutes.</summary>
public class ApsTests(AppFactory app) : IClassFixture<AppFactory>
{
    internal static async Task<(ProdData d, long mi, long line1, long line2)> Setup(AppFactory app)
    {
        var d = new ProdData(app);
        // ShiftDuration 8 gives the 480 minutes a day that the quantity checks are built on.
        var line1 = d.Add(new PrdLine { Number = "L1" + d.Key, Name = "一线", ShiftDuration = 8 });
        var line2 = d.Add(new PrdLine { Number = "L2" + d.Key, Name = "二线", ShiftDuration = 8 });
        var bind = await app.PostAsync("apsMaterialLine/bindLineList", new
        {
            materialId = d.Product,
            apsMaterialLineList = new[] { new { lineId = line1, workingMinutes = 10, linePriority = 1 }, new { lineId = line2, workingMinutes = 12, linePriority = 2 } }
        });
        Assert.True(bind.Ok, bind.ToString());
        // Twenty consecutive days starting today are posted as working days. This covers the three
        // scheduled days and the drops and splits to day 5 and day 6.
        Assert.True((await app.PostAsync("apsWorkTime/addEvent", Enumerable.Range(0, 20).Select(i => new { curDate = DateTime.Today.AddDays(i) }))).Ok);
        Assert.True((await app.PostAsync("apsIndexService/saveApsSetting", new { isMoveToDay = true, earlyRiskDays = 3, earlyDays = 1 })).Ok);
        // AuditedMi also returns the order's two operation entry ids; only the order id is used
        // here.
        var (mi, _, _) = await d.AuditedMi(app, 100);
        return (d, mi, line1, line2);
    }

    [Fact]
    public async Task OrderScheduleFillsShiftsDayByDayOnTheFirstLine()
    {
        var (d, mi, line1, _) = await Setup(app);
        var r = await app.PostAsync("apsIndexService/orderSchedule", new { miIds = new[] { mi } });
        Assert.True(r.Ok, r.ToString());
        // The rows are materialised before sorting, so ordering by date happens in memory.
        var entries = d.Db.Queryable<ApsMiEntry>().Where(u => u.LineId == line1).ToList().OrderBy(u => u.Date).ToList();
        // 480 minutes a day at 10 minutes a piece: 48 + 48 + 4
        Assert.Equal([48, 48, 4], entries.Select(u => u.Qty));
        // The first entry starts today, the first open working day.
        Assert.Equal(DateTime.Today, entries[0].Date);
        Assert.True(d.Db.Queryable<PrdMi>().First(u => u.Id == mi).IsApsGenerated);
        // A second schedule of the same order is refused with a message, not duplicated.
        Assert.Equal("制令单已全部排程", (await app.PostAsync("apsIndexService/orderSchedule", new { miIds = new[] { mi } })).Message);

        // the gantt shows every line's schedule in the store (the class's other test schedules too)
        var gantt = await app.PostAsync("apsIndexService/getGantt");
        Assert.Equal(3, gantt.Result["events"].AsArray().Count(u => u["lineId"].GetValue<long>() == line1));
    }

    [Fact]
    public async Task EntryReportListsTheScheduledDaysOfAnOrder()
    {
        var (d, mi, line1, _) = await Setup(app);
        Assert.True((await app.PostAsync("apsIndexService/orderSchedule", new { miIds = new[] { mi } })).Ok);
        var r = await app.PostAsync("apsMiEntryReport/page", new { materialNumber = "P" + d.Key, page = 1, pageSize = 10 });
        Assert.True(r.Ok, r.ToString());
        // Rows are expected in 48, 48, 4 order. This follows the same 480-minute split as the
        // schedule test.
        Assert.Equal([48m, 48m, 4m], r.Result["items"].AsArray().Select(u => u["qty"].GetValue<decimal>()));
        Assert.All(r.Result["items"].AsArray(), u => Assert.Equal(0m, u["totalFinishQty"].GetValue<decimal>()));
        // the order's total minutes: 100 at 10 minutes a piece
        Assert.All(r.Result["items"].AsArray(), u => Assert.Equal(1000m, u["totalWorkingMinutes"].GetValue<decimal>()));
        // each row is its entry, on its line, with the order's quantity and first and last day
        var entries = d.Db.Queryable<ApsMiEntry>().Where(u => u.LineId == line1).ToList().Select(u => u.Id).Order();
        // Ids are compared after sorting, so the check does not depend on the report's row order.
        Assert.Equal(entries, r.Result["items"].AsArray().Select(u => u["id"].GetValue<long>()).Order());
        // Every row carries the span from the first day to the last: today to today plus 2 for the
        // three entries.
        Assert.All(r.Result["items"].AsArray(), u => Assert.Equal(("L1" + d.Key, "一线", 100m, DateTime.Today, DateTime.Today.AddDays(2)),
            ((string)u["prdLineNumber"], (string)u["prdLineName"], u["moQty"].GetValue<decimal>(), DateTime.Parse((string)u["startDate"]), DateTime.Parse((string)u["endDate"]))));
    }

    [Fact]
    public async Task DropChecksTheLineCapacityAndCancelRemovesTheSchedule()
    {
        var (d, mi, line1, line2) = await Setup(app);
        Assert.True((await app.PostAsync("apsIndexService/orderSchedule", new { miIds = new[] { mi } })).Ok);
        var first = d.Db.Queryable<ApsMiEntry>().Where(u => u.LineId == line1).ToList().OrderBy(u => u.Date).First();
        object Drop(int qty) => new { apsMiEntryId = first.Id, miId = mi, newLineId = line2, newDate = DateTime.Today.AddDays(5), qty };
        Assert.Equal("产线[二线]不足排下数量[48],可排数量为[40]", (await app.PostAsync("apsIndexService/drop", Drop(48))).Message);
        Assert.True((await app.PostAsync("apsIndexService/drop", Drop(40))).Ok);
        var moved = d.Db.Queryable<ApsMiEntry>().First(u => u.Id == first.Id);
        Assert.Equal((line2, 40, 480), (moved.LineId, moved.Qty, moved.TotalWorkingMinutes));

        var version = await app.PostAsync("apsMiVersionService/save", new { version = "V1" });
        Assert.True((await app.PostAsync("apsIndexService/delSchedule", new { miIds = new[] { mi } })).Ok);
        // Cancelling the schedule leaves no entries on either line. Resetting to the saved version
        // then brings all three back.
        Assert.Equal(0, d.Db.Queryable<ApsMiEntry>().Count(u => u.LineId == line1 || u.LineId == line2));
        Assert.True((await app.PostAsync("apsMiVersionService/reset", new { id = version.Result.GetValue<long>() })).Ok);
        Assert.Equal(3, d.Db.Queryable<ApsMiEntry>().Count(u => u.LineId == line1 || u.LineId == line2));
    }

    [Fact]
    public async Task ResetOverALivePlanBringsBackTheSavedDaysUnderTheSameHeader()
    {
        var (d, mi, line1, line2) = await Setup(app);
        Assert.True((await app.PostAsync("apsIndexService/orderSchedule", new { miIds = new[] { mi } })).Ok);
        var first = d.Db.Queryable<ApsMiEntry>().Where(u => u.LineId == line1).ToList().OrderBy(u => u.Date).First();
        object Split(int day) => new { apsMiEntryId = first.Id, miId = mi, newLineId = line2, newDate = DateTime.Today.AddDays(day), qty = 8 };
        Assert.True((await app.PostAsync("apsIndexService/eventSplit", Split(5))).Ok);
        var version = await app.PostAsync("apsMiVersionService/save", new { version = "V1" });
        // The second split takes the first entry to 32 and adds another 8 on day 6. The reset
        // below must undo this.
        Assert.True((await app.PostAsync("apsIndexService/eventSplit", Split(6))).Ok);

        var r = await app.PostAsync("apsMiVersionService/reset", new { id = version.Result.GetValue<long>() });
        Assert.True(r.Ok, r.ToString());
        // Single asserts that the order still has exactly one plan header after the reset.
        var plan = d.Db.Queryable<ApsMi>().Where(u => u.MiId == mi).ToList().Single();
        var entries = d.Db.Queryable<ApsMiEntry>().Where(u => u.ApsMiId == plan.Id).ToList().OrderBy(u => u.LineId == line2).ThenBy(u => u.Date);
        Assert.Equal([40, 48, 4, 8], entries.Select(u => u.Qty));
    }

    [Fact]
    public async Task OrdersOfOneFollowLineWithoutPriorityAreScheduledTogether()
    {
        var (d, mi, _, _) = await Setup(app);
        // A second order of 10 for the same product; both go into one schedule call, and only
        // success is checked.
        var (mi2, _, _) = await d.AuditedMi(app, 10);
        var r = await app.PostAsync("apsIndexService/orderSchedule", new { miIds = new[] { mi, mi2 } });
        Assert.True(r.Ok, r.ToString());
    }

    [Fact]
    public async Task DropOnItsOwnLineAndDayKeepsTheEntry()
    {
        var (d, mi, line1, _) = await Setup(app);
        Assert.True((await app.PostAsync("apsIndexService/orderSchedule", new { miIds = new[] { mi } })).Ok);
        var last = d.Db.Queryable<ApsMiEntry>().Where(u => u.LineId == line1).ToList().OrderBy(u => u.Date).Last();
        // Drops the last entry (4 pieces) onto its own line and date with the same quantity.
        var r = await app.PostAsync("apsIndexService/drop", new { apsMiEntryId = last.Id, miId = mi, newLineId = line1, newDate = last.Date, qty = 4 });
        Assert.True(r.Ok, r.ToString());
        // The null-conditional gives null if the entry was deleted, which then fails the equality.
        Assert.Equal(4, d.Db.Queryable<ApsMiEntry>().First(u => u.Id == last.Id)?.Qty);
    }

    [Fact]
    public async Task SplitMovesPartOfAnEntryToAnotherLine()
    {
        var (d, mi, line1, line2) = await Setup(app);
        Assert.True((await app.PostAsync("apsIndexService/orderSchedule", new { miIds = new[] { mi } })).Ok);
        var first = d.Db.Queryable<ApsMiEntry>().Where(u => u.LineId == line1).ToList().OrderBy(u => u.Date).First();
        var r = await app.PostAsync("apsIndexService/eventSplit", new { apsMiEntryId = first.Id, miId = mi, newLineId = line2, newDate = DateTime.Today.AddDays(5), qty = 8 });
        Assert.True(r.Ok, r.ToString());
        // 48 − 8 = 40 stays on the original entry.
        Assert.Equal(40, d.Db.Queryable<ApsMiEntry>().First(u => u.Id == first.Id).Qty);
        var moved = d.Db.Queryable<ApsMiEntry>().First(u => u.LineId == line2);
        // The new line-2 entry holds 8 pieces at 12 minutes each, which is 96 minutes.
        Assert.Equal((8, DateTime.Today.AddDays(5), 96), (moved.Qty, moved.Date, moved.TotalWorkingMinutes));
    }

    [Fact]
    public async Task InsertTakesTheDayFromTheOrdersThereAndShowsInTheReport()
    {
        var (d, mi, line1, _) = await Setup(app);
        Assert.True((await app.PostAsync("apsIndexService/orderSchedule", new { miIds = new[] { mi } })).Ok);
        // An urgent order of 50 pieces. The report check below expects a delivery time of today
        // plus 10 days for it.
        var (urgent, _, _) = await d.AuditedMi(app, 50, 10);
        var r = await app.PostAsync("apsIndexService/insertSchedule", new { miId = urgent, lineId = line1, insertDate = DateTime.Today.AddDays(1) });
        Assert.True(r.Ok, r.ToString());
        var tomorrow = d.Db.Queryable<ApsMiEntry>().Where(u => u.LineId == line1 && u.Date == DateTime.Today.AddDays(1)).ToList();
        // the day is the urgent order's alone: the orders moved on are measured against it
        var urgentPlan = d.Db.Queryable<ApsMi>().First(u => u.MiId == urgent).Id;
        Assert.All(tomorrow, u => Assert.Equal(urgentPlan, u.ApsMiId));
        // Tomorrow's working minutes plus job-switch time must still fit one 480-minute shift.
        Assert.True(tomorrow.Sum(u => u.TotalWorkingMinutes + u.JobSwitchTime) <= 480);

        var billNo = d.Db.Queryable<PrdMi>().First(u => u.Id == urgent).BillNo;
        var report = (await app.PostAsync("apsMiEntryReport/page", new { miBillNo = billNo, page = 1, pageSize = 10 })).Result["items"].AsArray();
        Assert.NotEmpty(report);
        // 500 = 50 pieces × 10 minutes on the product's line binding.
        Assert.All(report, u => Assert.Equal(("P" + d.Key, DateTime.Today.AddDays(10), 500m),
            ((string)u["materialNumber"], DateTime.Parse((string)u["deliveryTime"]), u["totalWorkingMinutes"].GetValue<decimal>())));
    }
}
