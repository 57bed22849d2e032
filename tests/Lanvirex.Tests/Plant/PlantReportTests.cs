/*
 * Seeds a small plant into the shared store once and then posts to the plant report and dashboard
 * endpoints, checking values that follow from that seed. The constructor calls Seed only when no
 * tank row exists, because xUnit builds a new instance of the class for every test while the
 * AppFactory fixture and its store are shared. Page posts to "{service}/page" and fails the test
 * unless the call succeeded. Row then picks the one item whose key matches. Readings and events
 * get random ids and times taken from the single captured Now, so every seeded time and every
 * query range in the tests line up.
 */
using System.Text.Json.Nodes;
using Lanvirex.Application;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Enum.Plc;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Xunit;

namespace Lanvirex.Tests.Plant;

/// <summary>The plant reports and dashboards over one small plant: two areas, two tanks, their points and readings.</summary>
public class PlantReportTests : IClassFixture<AppFactory>
{
    /// <summary>
    /// The shared fixture; all database access and HTTP calls go through it.
    /// </summary>
    private readonly AppFactory app;
    /// <summary>
    /// Captured once when the type loads, so the seed and every test's date range refer to the same
    /// instant. The seed's "today" is this value's midnight.
    /// </summary>
    private static readonly DateTime Now = DateTime.Now;
    /// <summary>
    /// Resolved from the fixture's service provider on each use rather than stored.
    /// </summary>
    private ISqlSugarClient Db => app.Services.GetRequiredService<ISqlSugarClient>();

    public PlantReportTests(AppFactory app)
    {
        this.app = app;
        // The tank check guards the seed, so the rows are written once across all tests in the
        // class. A store that already holds any tank is left as it is.
        if (!Db.Queryable<BdTank>().Any()) Seed();
    }

    /// <summary>
    /// All rows go through one Insertable call, and the affected-row count is dropped.
    /// </summary>
    private void Add<T>(params T[] rows) where T : class, new() => Db.Insertable(rows.ToList()).ExecuteCommand();

    /// <summary>
    /// DataType is picked from whichever optional value is given, checked in the order flag, text,
    /// integer, and falls back to NUMERIC. For example, Reading("ns=2;s=AC01.Time", null, Now,
    /// integer: 120) becomes ENUM, and a call with both flag and text becomes BOOL. The id is
    /// random in [1, long.MaxValue), so repeated calls need no counter. Both timestamps take the
    /// same time.
    /// </summary>
    private static OpcData Reading(string number, decimal? value, DateTime time, DataPointType type = default, bool? flag = null, string text = null, int? integer = null) =>
        new() { Id = Random.Shared.NextInt64(1, long.MaxValue), Number = number, NumericValue = value, BooleanValue = flag, StringValue = text, IntegerValue = integer,
            DataType = flag != null ? OpcDataType.BOOL : text != null ? OpcDataType.String : integer != null ? OpcDataType.ENUM : OpcDataType.NUMERIC,
            DataPointType = type, CollectTime = time, CreateTime = time };

    /// <summary>
    /// The point number is used as the name as well. The data type defaults to NUMERIC, so only the
    /// boolean, enum and in/out-stock points pass one.
    /// </summary>
    private static OpcDataSetting Setting(long id, string number, DataPointType type, long equipmentId, OpcDataType dataType = OpcDataType.NUMERIC) =>
        new() { Id = id, Number = number, Name = number, DataPointType = type, EquipmentId = equipmentId, DataType = dataType };

    private void Seed()
    {
        // Readings placed at today.AddMinutes(n) fall in the first minutes of the current day,
        // inside the daily and hourly dashboard windows. Readings placed relative to Now fall
        // within the last few hours.
        var today = Now.Date;
        // Two locations under the same warehouse and area. Tank 3001 and pump 5101 sit at 1001,
        // and tank 3002 at 1002. The reports show 1001's name for T01.
        Add(new BdWhLoc { Id = 1001, Number = "KQ001", Name = "勾调区", WarehouseId = 1, WhAreaId = 1 }, new BdWhLoc { Id = 1002, Number = "KQ002", Name = "包装区", WarehouseId = 1, WhAreaId = 1 });
        // 2002 belongs to group 2001, which has the same number as tank T01. The alarm test
        // expects tank T01 for the HighAlarm point, whose setting sits on 2002.
        Add(new EngEquipment { Id = 2001, Number = "T01", Name = "一号罐组", Type = EngEquipmentType.Group },
            new EngEquipment { Id = 2002, Number = "E01", Name = "一号罐仪表", EquipmentGroupId = 2001 },
            new EngEquipment { Id = 2003, Number = "P01", Name = "一号泵" }, new EngEquipment { Id = 2004, Number = "V01", Name = "进酒阀" },
            new EngEquipment { Id = 2005, Number = "WT01", Name = "一号水处理" }, new EngEquipment { Id = 2006, Number = "PC01", Name = "件侧一号" });
        Add(new BdTank { Id = 3001, Number = "T01", Name = "一号罐", WhLocId = 1001 }, new BdTank { Id = 3002, Number = "T02", Name = "二号罐", WhLocId = 1002 });
        // Four of the settings (4007–4010) are Piece points on equipment 2006, with different data
        // types: IN1 as InOutStock, PLC|PC01 as ENUM, and IN2 and IN3 as BOOL. Only these settings
        // connect the readings below to their equipment.
        Add(Setting(4001, "ns=2;s=T01.HighAlarm", DataPointType.报警, 2002, OpcDataType.BOOL), Setting(4002, "ns=2;s=T01.VAL002", DataPointType.WeightPV, 2002),
            Setting(4003, "ns=2;s=T01.Water", DataPointType.介质消耗, 2002), Setting(4004, "ns=2;s=P01.Run", DataPointType.Pump, 2003, OpcDataType.BOOL),
            Setting(4005, "ns=2;s=V01.Open", DataPointType.Valve, 2004, OpcDataType.BOOL), Setting(4006, "ns=2;s=WT01.Conductivity", DataPointType.RawWaterConductivity, 2005),
            Setting(4007, "ns=2;s=IN1", DataPointType.Piece, 2006, OpcDataType.InOutStock), Setting(4008, "PLC|PC01", DataPointType.Piece, 2006, OpcDataType.ENUM), Setting(4009, "ns=2;s=IN2", DataPointType.Piece, 2006, OpcDataType.BOOL),
            Setting(4010, "ns=2;s=IN3", DataPointType.Piece, 2006, OpcDataType.BOOL));
        // V02 is forbidden, and the valve report test expects only V01. V01's repair counts (5 and
        // 3) are the values the report shows.
        Add(new BdValve { Id = 5001, Number = "V01", Name = "进酒阀", TankId = 3001, RepairCount = 5, RepairSwitchCount = 3, IsRepair = true },
            new BdValve { Id = 5002, Number = "V02", Name = "停用阀", TankId = 3002, IsForbid = true });
        // The pump report test expects the maintenance text for these counts, with RepairCount 1
        // against RepairSwitchCount 10.
        Add(new BdPump { Id = 5101, Number = "P01", Name = "一号泵", WhLocId = 1001, RepairCount = 1, RepairSwitchCount = 10 });
        // Two rows share temperature 20, so filtering on 20 gives a total of 2.
        Add(new BdAlcoholConcentration { Id = 5201, Temperature = 20, Concentration = 50 }, new BdAlcoholConcentration { Id = 5202, Temperature = 20, Concentration = 60 },
            new BdAlcoholConcentration { Id = 5203, Temperature = 25, Concentration = 50 });
        Add(new BdAirCompressor { Id = 5301, Number = "AC01", Name = "一号空压机" }, new BdAirCompressor { Id = 5302, Number = "AC02", Name = "二号空压机" });
        // HighLevelAlertValue 9 is what the classified report returns as highAlert for T01.
        Add(new BdTankInventory { Id = 5401, TankNumber = "T01", TankName = "一号罐", WhLocNumber = "KQ001", WhLocName = "勾调区", HighLevelAlertValue = 9 });
        Add(new OpcEquipmentChangeOutput { Id = 5501, EquipmentNumber = "AC01" }, new OpcEquipmentChangeOutput { Id = 5502, EquipmentNumber = "T01" });
        Add(new OpcEquipmentSubscription { Id = 5601, EquipmentNumber = "AC01" }, new OpcEquipmentSubscription { Id = 5602, EquipmentNumber = "T01" });
        // These points tie AC01's running status and running time, and T01's level height, to the
        // readings of the same numbers below.
        Add(new OpcPoint { Id = 5701, EquipmentNumber = "AC01", Number = "ns=2;s=AC01.Run", Point = DataPointType.BdAirCompressorRunningStatus },
            new OpcPoint { Id = 5702, EquipmentNumber = "AC01", Number = "ns=2;s=AC01.Time", Point = DataPointType.BdAirCompressorRunningTime },
            new OpcPoint { Id = 5703, EquipmentNumber = "T01", Number = "ns=2;s=T01.Height", Point = DataPointType.TankLevelHeight });
        // IN1 and IN2 are package-in lines at 1002, and IN3 is a blending line at 1001. This is
        // why filtering the in/out report on 1001 finds nothing for IN1.
        Add(new BdStockTypeMaintenance { Id = 5801, Number = "ns=2;s=IN1", Name = "包装入线", BusinessType = OpcBusinessType.PackageIn, InOutBiz = OpcInOutBiz.入库, WhLocId = 1002 },
            new BdStockTypeMaintenance { Id = 5802, Number = "ns=2;s=IN2", Name = "包装入线信号", BusinessType = OpcBusinessType.PackageIn, InOutBiz = OpcInOutBiz.入库, WhLocId = 1002 },
            new BdStockTypeMaintenance { Id = 5803, Number = "ns=2;s=IN3", Name = "勾调入线信号", BusinessType = OpcBusinessType.混合入库, InOutBiz = OpcInOutBiz.入库, WhLocId = 1001 });
        // T01's weight is 7.0, then 8.5 five minutes ago, so the latest value is 8.5. Water reads
        // 100 then 130, a difference of 30, the value the water pie expects. IN1 reads 1000 then
        // 1250, a flow of 250. IN2 and IN3 each signal true twice. The dashboards expect one
        // package-in and one blend-in for today. WT01's readings are keyed by the equipment number
        // and carry their point type directly.
        Add(Reading("ns=2;s=T01.VAL002", 7.0m, Now.AddHours(-2)), Reading("ns=2;s=T01.VAL002", 8.5m, Now.AddMinutes(-5)),
            Reading("ns=2;s=T01.Water", 100, today.AddMinutes(1)), Reading("ns=2;s=T01.Water", 130, today.AddMinutes(2)),
            Reading("WT01", 5.5m, Now, DataPointType.RawWaterConductivity), Reading("WT01", null, Now, DataPointType.FilterBagExpireTime, flag: true),
            Reading("ns=2;s=AC01.Run", null, Now, text: "运行"), Reading("ns=2;s=AC01.Time", null, Now, integer: 120),
            Reading("ns=2;s=T01.Height", 3.2m, Now, DataPointType.TankLevelHeight),
            Reading("ns=2;s=IN1", 1000, today.AddMinutes(3)), Reading("ns=2;s=IN1", 1250, today.AddMinutes(4)),
            Reading("ns=2;s=IN2", null, today.AddMinutes(5), flag: true), Reading("ns=2;s=IN2", null, today.AddMinutes(6), flag: true),
            Reading("ns=2;s=IN3", null, today.AddMinutes(5), flag: true), Reading("ns=2;s=IN3", null, today.AddMinutes(8), flag: true));
        // Events get random ids like the readings, with ChangeTime and CreateTime set to the same
        // time.
        OpcChangeEvent Event(string number, OpcDataEventType type, DateTime time) => new() { Id = Random.Shared.NextInt64(1, long.MaxValue), Number = number, OpcDataEventType = type, ChangeTime = time, CreateTime = time };
        // HighAlarm fires at −2h, is cancelled at −1h and fires again at −30min. This gives two
        // triggers, and the last event is a trigger. The PLC|PC01 event at today plus 7 minutes is
        // the one the dashboard alarm list shows.
        Add(Event("ns=2;s=T01.HighAlarm", OpcDataEventType.触发, Now.AddHours(-2)), Event("ns=2;s=T01.HighAlarm", OpcDataEventType.取消, Now.AddHours(-1)),
            Event("ns=2;s=T01.HighAlarm", OpcDataEventType.触发, Now.AddMinutes(-30)), Event("ns=2;s=T01.VAL002", OpcDataEventType.发生变化, Now.AddMinutes(-5)),
            Event("PLC|PC01", OpcDataEventType.发生变化, today.AddMinutes(7)));
        // X-9 sits outside the QGT01/QGT02 tanks the inventory report expects, so the report's
        // total stays 2.
        Add(new Plc_Area_EquipmentData { Id = 5901, Number = "QGT01-1", Name = "一号酒罐", WhLocName = "一区" }, new Plc_Area_EquipmentData { Id = 5902, Number = "QGT02-5", Name = "五号酒罐", WhLocName = "二区" },
            new Plc_Area_EquipmentData { Id = 5903, Number = "X-9", Name = "其它罐", WhLocName = "二区" });
        // Only QGT01-1 has an order. It links to the static row 6101, which supplies the 2019
        // production year. QGT02-5 therefore has no liquor name.
        Add(new Plc_AddOrder_Modbus { Id = 6001, TankNo = "QGT01-1", PalletStaticId = 6101, WineNo = "W1", WineName = "酱香" });
        Add(new Plc_WhLoc_Static_Modbus { Id = 6101, BoundYear = 2019, WineCapacity = 50 });
        // History values carry units. The report test expects "45.67m³" as "45.7" and "53.2%vol"
        // as "53.2". QGT02-5 has only a capacity, so its alcohol degree comes back empty. The ID
        // row has no Data.
        Add(new PlcHistoryData { Id = 6201, EquipmentNumber = "QGT01-1", PointNumber = "TankProp_Capacity", Data = "45.67m³", UpdationTime = Now },
            new PlcHistoryData { Id = 6202, EquipmentNumber = "QGT01-1", PointNumber = "TankProp_Wine", Data = "53.2%vol", UpdationTime = Now },
            new PlcHistoryData { Id = 6205, EquipmentNumber = "QGT02-5", PointNumber = "TankProp_Capacity", Data = "12.3m³", UpdationTime = Now.AddMinutes(-1) },
            new PlcHistoryData { Id = 6203, EquipmentNumber = "QGT01-1", PointNumber = "ID", UpdationTime = today },
            new PlcHistoryData { Id = 6204, EquipmentNumber = "QGT01-1", PointNumber = "TankProp_StockCountUser", Data = "张三", UpdationTime = today });
    }

    /// <summary>
    /// Fails the test with the response's text as the message when the call did not succeed.
    /// Otherwise it returns the result node holding "items" and "total".
    /// </summary>
    private async Task<JsonNode> Page(string service, object input)
    {
        var r = await app.PostAsync($"{service}/page", input);
        Assert.True(r.Ok, r.ToString());
        return r.Result;
    }

    /// <summary>
    /// Single makes the test fail when no item matches or when more than one does, so each lookup
    /// also asserts uniqueness.
    /// </summary>
    private static JsonNode Row(JsonNode page, string key, string value) => page["items"].AsArray().Single(u => (string)u[key] == value);

    [Fact]
    public async Task AlarmReportCountsTriggersAndChecksTheRange()
    {
        // A range from one day back to one minute ahead covers all three HighAlarm events at −2h,
        // −1h and −30min.
        var page = await Page("opcAlarmReport", new { page = 1, pageSize = 10, createTimeBegin = Now.AddDays(-1), createTimeEnd = Now.AddMinutes(1) });
        var row = Row(page, "number", "ns=2;s=T01.HighAlarm");
        // The count of 2 is the two trigger events; the cancel event in between is not counted.
        Assert.Equal(("T01", "勾调区", 2), ((string)row["tankNumber"], (string)row["whLocName"], (int)row["totalAlarmCount"]));
        // Omitting both dates is refused. A 9-day span is refused by the range check on the next
        // line.
        Assert.Contains("需要选择开始和结束时间", (await app.PostAsync("opcAlarmReport/page", new { page = 1, pageSize = 10 })).Message);
        Assert.Contains("不能大于7天", (await app.PostAsync("opcAlarmReport/page", new { page = 1, pageSize = 10, createTimeBegin = Now.AddDays(-9), createTimeEnd = Now })).Message);
    }

    [Fact]
    public async Task AlarmWhoseLastEventIsATriggerIsUnhandled()
    {
        var page = await Page("opcAlarmReport", new { page = 1, pageSize = 10, createTimeBegin = Now.AddDays(-1), createTimeEnd = Now.AddMinutes(1) });
        // The cancel at −1h is followed by a trigger at −30min, so the last event is a trigger and
        // the expected status is 未处理.
        Assert.Equal(OpcDataHandleStatus.未处理, (OpcDataHandleStatus)(int)Row(page, "number", "ns=2;s=T01.HighAlarm")["handleStatus"]);
    }

    [Fact]
    public async Task ValvePumpAlcoholAndAirCompressorReports()
    {
        // "T0" would match both tanks. V02 sits on T02 and is forbidden, so only V01 comes back.
        var valves = await Page("opcValveReport", new { page = 1, pageSize = 10, tankNumber = "T0" });
        Assert.Equal(1, (int)valves["total"]); // the forbidden valve is left out
        Assert.Equal(("ns=2;s=V01.Open", "勾调区", "T01", 5), ((string)valves["items"][0]["number"], (string)valves["items"][0]["whLocName"], (string)valves["items"][0]["tankNumber"], (int)valves["items"][0]["repairCount"]));
        var pumps = await Page("opcPumpReport", new { page = 1, pageSize = 10 });
        Assert.Equal(("一号泵", "勾调区", "需维护"), ((string)pumps["items"][0]["pumpName"], (string)pumps["items"][0]["whLocName"], (string)pumps["items"][0]["repairInfo"]));
        // The export is read through the raw client at its /api route because the result is a file
        // rather than JSON. An .xlsx file is a zip archive whose text cells live in
        // xl/sharedStrings.xml, so the pump name must appear there.
        var export = await app.Client.PostAsync("/api/opcPumpReport/exportByQuery", System.Net.Http.Json.JsonContent.Create(new { page = 1, pageSize = 10 }));
        using (var zip = new System.IO.Compression.ZipArchive(await export.Content.ReadAsStreamAsync()))
            Assert.Contains("一号泵", new StreamReader(zip.GetEntry("xl/sharedStrings.xml")!.Open()).ReadToEnd());
        // 5201 and 5202 both have temperature 20; 5203 is at 25.
        Assert.Equal(2, (int)(await Page("opcAlcoholConcentrationReport", new { page = 1, pageSize = 10, temperature = 20 }))["total"]);
        var compressor = Row(await Page("opcBdAirCompressorReport", new { page = 1, pageSize = 10 }), "airCompressorNumber", "AC01");
        // The status comes from AC01's string reading and the time from its integer reading.
        Assert.Equal(("运行", 120), ((string)compressor["runningStatus"], (int)compressor["runningTime"]));
    }

    [Fact]
    public async Task TankReportsJoinOrdersReadingsAndSnapshots()
    {
        var inventory = await Page("opcTankInventoryReport", new { page = 1, pageSize = 10 });
        Assert.Equal(2, (int)inventory["total"]); // only QGT01/QGT02 tanks
        var tank = Row(inventory, "tankNumber", "QGT01-1");
        // The liquor name comes from the order, the year from the static row's BoundYear, and
        // capacity 45.67 is expected rounded to "45.7".
        Assert.Equal(("酱香", "2019", "45.7", "53.2"), ((string)tank["liquorName"], (string)tank["productionYear"], (string)tank["currentCapacity"], (string)tank["currentAlcoholDegree"]));
        Assert.Equal(("12.3", ""), ((string)Row(inventory, "tankNumber", "QGT02-5")["currentCapacity"], (string)Row(inventory, "tankNumber", "QGT02-5")["currentAlcoholDegree"])); // each tank its own readings
        // The name filter "一号" matches QGT01-1's name.
        var count = await Page("opcTankStockCountReport", new { page = 1, pageSize = 10, tankName = "一号" });
        Assert.Equal("张三", (string)Row(count, "tankNumber", "QGT01-1")["stockCountUser"]);
        Assert.Equal("12.3", (string)Row(await Page("opcTankStockCountReport", new { page = 1, pageSize = 10, tankName = "五号" }), "tankNumber", "QGT02-5")["currentCapacity"]);
        var classified = Row(await Page("opcClassifiedDataReportReport", new { page = 1, pageSize = 10 }), "tankNumber", "T01");
        // 3.2 is the T01.Height reading, and 9 is the inventory row's HighLevelAlertValue.
        Assert.Equal((3.2m, 9m), ((decimal)classified["tankLevelHeight"], (decimal)classified["highAlert"]));
    }

    [Fact]
    public async Task TankInventoryFiltersOnTheLiquorAndGivesTheRequestedPage()
    {
        var liquor = await Page("opcTankInventoryReport", new { page = 1, pageSize = 10, liquorName = "酱" }); // the tank with no order has no liquor
        Assert.Equal(["QGT01-1"], liquor["items"].AsArray().Select(u => (string)u["tankNumber"]));
        // Page 2 with page size 1 still reports both tanks in the total but returns a single item.
        var second = await Page("opcTankInventoryReport", new { page = 2, pageSize = 1 });
        Assert.Equal((2, 1), ((int)second["total"], second["items"].AsArray().Count));
    }

    [Fact]
    public async Task WeightReportsTakeTheLatestReadingOfTheTank()
    {
        var total = await Page("opcTotalWeightReport", new { page = 1, pageSize = 10 });
        // T02 has no weight reading and is expected to report 0.
        Assert.Equal((8.5m, 0m), ((decimal)Row(total, "tankNumber", "T01")["totalWeight"], (decimal)Row(total, "tankNumber", "T02")["totalWeight"]));
        var weight = await Page("opcWeightReport", new { page = 1, pageSize = 10, tankName = "一号" });
        Assert.Equal(8.5m, (decimal)Row(weight, "tankNumber", "T01")["weight"]);
    }

    [Fact]
    public async Task WaterTreatmentInOutStockAndEnergyReports()
    {
        var water = Row(await Page("opcWaterTreatmentReport", new { page = 1, pageSize = 10 }), "waterTreatmentNumber", "WT01");
        // 5.5 is WT01's conductivity reading. The filter-bag text follows WT01's true
        // FilterBagExpireTime flag, and no carbon filter reading exists.
        Assert.Equal((5.5m, "需更换", "不更换"), ((decimal)water["rawWaterConductivity"], (string)water["filterBagRepairInfo"], (string)water["carbonFilterRepairInfo"]));
        var flow = Row(await Page("opcInOutStockReport", new { page = 1, pageSize = 10 }), "number", "ns=2;s=IN1");
        // The total flow is 1250 − 1000 = 250, read from IN1's two readings today.
        Assert.Equal((1000m, 1250m, 250m, "包装车间入库"), ((decimal)flow["startReading"], (decimal)flow["endReading"], (decimal)flow["totalFlow"], (string)flow["businessType"]));
        Assert.Equal(0, (int)(await Page("opcInOutStockReport", new { page = 1, pageSize = 10, whLocId = 1001 }))["total"]); // IN1 is at 1002
        // A number with no setting or readings yields an empty page.
        Assert.Equal(0, (int)(await Page("opcInOutStockReport", new { page = 1, pageSize = 10, number = "IN9" }))["total"]);
        var pie = await app.PostAsync("opcReservoirEnergyReport/getTankWater", new { });
        // 30 matches 130 − 100 from T01's two water readings.
        Assert.Equal(30m, (decimal)pie.Result["pie"]["data"][0]);
        var stack = await app.PostAsync("opcReservoirEnergyReport/getStockTankWaterByMonth", new { });
        // The last value of the first detail series, named after T01's location, is the same 30.
        Assert.Equal(("勾调区", 30m), ((string)stack.Result["details"][0]["name"], (decimal)stack.Result["details"][0]["data"].AsArray().Last()));
    }

    [Fact]
    public async Task DashboardsShowTodaysAlarmsAndInOutLines()
    {
        var alarms = await app.PostAsync("smartParkCommand/alarmList");
        // The first element of the row is skipped. The rest are expected to be 2006's name, "1"
        // and its number, from the PLC|PC01 event seeded today.
        Assert.Equal(["件侧一号", "1", "PC01"], alarms.Result[0].AsArray().Skip(1).Select(u => (string)u));
        var weekly = await app.PostAsync("smartParkCommand/packageInOutWeekly");
        Assert.True(weekly.Ok, weekly.ToString());
        // The endpoint returns seven days. Index 6, the last, is today.
        Assert.Equal(7, weekly.Result["source"].AsArray().Count);
        Assert.Equal(["product", "包装入库", "包装出库"], weekly.Result["dimensions"].AsArray().Select(u => (string)u));
        Assert.Equal(1m, (decimal)weekly.Result["source"][6]["包装入库"]); // today: one line signalled in twice
        Assert.Equal(1m, (decimal)(await app.PostAsync("smartParkCommand/blendInOutWeekly")).Result["source"][6]["勾调入库"]);
        // The total of 2 matches today's one package-in line plus one blend-in line.
        Assert.Equal(2m, (decimal)(await app.PostAsync("smartParkCommand/totalInOutWeekly")).Result["source"][6]["入库"]);
        var usage = await app.PostAsync("ultraWineFiltration/totalUsageByWeek");
        Assert.Equal(138.5m, (decimal)usage.Result["source"][6]["勾调"]); // the latest level and water readings of tank T01
        var hourly = await app.PostAsync("ultraWineFiltration/totalUsageByHour");
        Assert.All(hourly.Result.AsArray(), u => Assert.True((decimal)u["value"] >= 130m, u.ToJsonString())); // the water read at midnight counts in every later hour
        var stock = await app.PostAsync("ultraWineFiltration/distributionOfNetWineStock");
        Assert.True(stock.Ok, stock.ToString());
        Assert.Equal(138.5m, (decimal)stock.Result["networld"]); // the latest readings of tank T01 in the blending area
        // index=1 is passed in the query string; the expected row is valve V01.
        var valve = await app.PostAsync("ultraWineFiltration/alarmValve?index=1");
        Assert.Equal("V01", (string)valve.Result["name"]);
    }
}
