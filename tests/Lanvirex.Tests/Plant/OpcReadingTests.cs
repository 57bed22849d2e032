/*
 * Tests the OPC UA side against device values set through DeviceNodes. Periodic reads store typed
 * OpcData rows and change events, the signal subscription turns start and end signals into one
 * OpcFeedRecord whose batch number comes from a code rule, manual feed records are validated, and
 * PLC history snapshots are added, paged and deleted. Rows are inserted straight into the store
 * with ids counted up from fixed bases so they do not clash. Feed signals take effect after the
 * device value changes, so tests poll the store with WaitFor rather than reading once.
 */
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;
using Microsoft.Extensions.DependencyInjection;
using Opc.Ua;
using SqlSugar;
using Xunit;

namespace Lanvirex.Tests.Plant;

/// <summary>OPC UA reading from the stand-in device, feed records of the signal subscription, PLC history snapshots.</summary>
public class OpcReadingTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// Resolved again on every access from the app's services.
    /// </summary>
    private ISqlSugarClient Db => app.Services.GetRequiredService<ISqlSugarClient>();
    /// <summary>
    /// Static and shared by every test in this class, so each ++id gives a fresh id within this
    /// range.
    /// </summary>
    private static long id = 9_100_000;

    /// <summary>
    /// Number and Name are both the node id, which is the value the device values and stored
    /// readings are matched by.
    /// </summary>
    private OpcDataSetting Point(string number, OpcDataType type)
    {
        var point = new OpcDataSetting { Id = ++id, Number = number, Name = number, DataType = type };
        Db.Insertable(point).ExecuteCommand();
        return point;
    }

    /// <summary>
    /// Reads up to 50 times with 100 ms between reads, about 5 seconds in all. The value returned
    /// is a fresh read taken after the loop, whether or not done was reached, so callers must still
    /// assert on it. For example, if done first holds on the third read, the method waits twice and
    /// then reads once more.
    /// </summary>
    internal static async Task<T> WaitFor<T>(Func<T> read, Func<T, bool> done)
    {
        for (var i = 0; i < 50 && !done(read()); i++) await Task.Delay(100);
        return read();
    }

    [Fact]
    public async Task PeriodicReadStoresTypedValuesAndChangeEvents()
    {
        // Device values are set before the points exist, so the first read already finds them.
        DeviceNodes.Set("ns=2;s=R1.Level", 12.5); DeviceNodes.Set("ns=2;s=R1.Alarm", false); DeviceNodes.Set("ns=2;s=R1.Mode", 0);
        Point("ns=2;s=R1.Level", OpcDataType.NUMERIC); Point("ns=2;s=R1.Alarm", OpcDataType.BOOL); Point("ns=2;s=R1.Mode", OpcDataType.ENUM);
        // This point has no device value, which makes it the node the device does not know.
        Point("ns=2;s=R1.Unknown", OpcDataType.NUMERIC);

        // Three reads give Alarm the values false, true, false and Mode the values 0, 2, 2, while
        // Level stays at 12.5.
        Assert.True((await app.GetAsync("opcUa/getOpcUaValues")).Ok);
        DeviceNodes.Set("ns=2;s=R1.Alarm", true); DeviceNodes.Set("ns=2;s=R1.Mode", 2);
        Assert.True((await app.GetAsync("opcUa/getOpcUaValues")).Ok);
        DeviceNodes.Set("ns=2;s=R1.Alarm", false);
        var r = await app.GetAsync("opcUa/getOpcUaValues");
        Assert.True(r.Ok, r.ToString());

        var data = Db.Queryable<OpcData>().Where(d => d.Number.StartsWith("ns=2;s=R1.")).ToList();
        Assert.Equal(9, data.Count); // the node the device does not know is left out
        Assert.All(data.Where(d => d.Number == "ns=2;s=R1.Level"), d => Assert.Equal(12.5m, d.NumericValue));
        // The values are sorted on both sides, so the order in which rows are stored does not
        // matter.
        Assert.Equal(new int?[] { 0, 2, 2 }, data.Where(d => d.Number == "ns=2;s=R1.Mode").Select(d => d.IntegerValue).Order());
        var events = Db.Queryable<OpcChangeEvent>().Where(e => e.Number.StartsWith("ns=2;s=R1.")).ToList().Select(e => $"{e.Number}:{e.OpcDataEventType}").Order().ToList();
        // Alarm rising and Alarm falling each give one event, Mode moving from 0 to 2 gives one,
        // and the unchanged Mode on the third read and the steady Level give none.
        Assert.Equal(["ns=2;s=R1.Alarm:取消", "ns=2;s=R1.Alarm:触发", "ns=2;s=R1.Mode:发生变化"], events);

        Assert.Equal(12.5, (double)(await app.GetAsync("opcUa/getOpcUaValue", new { nodeId = "ns=2;s=R1.Level" })).Result);
        // A single read of the unknown node returns a null result.
        Assert.Null((await app.GetAsync("opcUa/getOpcUaValue", new { nodeId = "ns=2;s=R1.Unknown" })).Result);
    }

    [Fact]
    public async Task FeedSignalsFillOneRecordAndLogAMissingCodeRule()
    {
        DeviceNodes.Set("ns=2;s=F1.Start", false); DeviceNodes.Set("ns=2;s=F1.End", false); DeviceNodes.Set("ns=2;s=F1.Amount", 100);
        DeviceNodes.Set("ns=2;s=F1.Source", "S1"); DeviceNodes.Set("ns=2;s=F1.Target", "T9"); DeviceNodes.Set("ns=2;s=F1.Liquor", "W1");
        var config = new OpcProcessConfig
        {
            Id = ++id, Number = "F1", Name = "下料1", BatchOperationType = BatchOperationType.Start,
            StartFeedPointId = Point("ns=2;s=F1.Start", OpcDataType.BOOL).Id, EndFeedPointId = Point("ns=2;s=F1.End", OpcDataType.BOOL).Id,
            SourceTankPointId = Point("ns=2;s=F1.Source", OpcDataType.String).Id, TargetTankPointId = Point("ns=2;s=F1.Target", OpcDataType.String).Id,
            RealTimeFeedAmountPointId = Point("ns=2;s=F1.Amount", OpcDataType.NUMERIC).Id, TargetTankLiquorPointId = Point("ns=2;s=F1.Liquor", OpcDataType.String).Id,
        };
        Db.Insertable(config).ExecuteCommand();
        // The subscription starts only after the config and its points are stored.
        Assert.True((await app.PostAsync("opcFeedRecordOp/subscription")).Ok);
        // The record is found by the config's id in CurrentTankPointId, not by a point id.
        OpcFeedRecord Record() => Db.Queryable<OpcFeedRecord>().First(u => u.CurrentTankPointId == config.Id);

        // Without the batch number rule the start signal is logged with the error and the record keeps its state.
        DeviceNodes.Set("ns=2;s=F1.Start", true);
        // Only logs for a signal turning true are read; Single below then requires exactly one of
        // them.
        var logs = await WaitFor(() => Db.Queryable<OpcFeedRecordStatusChangeLog>().Where(u => u.NewValue).ToList(), u => u.Count > 0);
        Assert.Contains("没有规则[OpcFeedRecord_BatchNo]", logs.Single().Error);
        Assert.False(Record().FeedStartStatus);

        // The rule's two entries give "PL" followed by a three-digit number, which the first
        // record shows as "PL001".
        var rule = await app.PostAsync("sysCodeRule/add", new
        {
            number = "OpcFeedRecord_BatchNo", name = "下料批号", entityName = "OpcFeedRecord",
            entries = new object[] { new { seq = 1, elementType = 0, elementValue = "PL" }, new { seq = 2, elementType = 3, length = 3 } },
        });
        Assert.True(rule.Ok, rule.ToString());
        // Start is set back to false first, so setting it to true again is a new rising edge.
        DeviceNodes.Set("ns=2;s=F1.Start", false); DeviceNodes.Set("ns=2;s=F1.Start", true);
        var record = await WaitFor(Record, u => u.FeedStartStatus);
        // The start amount is the Amount value at the moment Start rises, and the tank values come
        // from the Source, Target and Liquor nodes.
        Assert.Equal((100m, "PL001", "S1", "T9", "W1"), (record.StartFeedAmount, record.BatchNo, record.SourceTankPoint, record.TargetTankPoint, record.TargetTankLiquor));

        // The amount is raised before End is set, so the end amount is 130 while the batch number
        // stays the same.
        DeviceNodes.Set("ns=2;s=F1.Amount", 130); DeviceNodes.Set("ns=2;s=F1.End", true);
        record = await WaitFor(Record, u => u.IsFinished);
        Assert.Equal((true, 130m, "PL001"), (record.FeedEndStatus, record.EndFeedAmount, record.BatchNo));

        var page = await app.PostAsync("opcFeedRecordOp/page", new { page = 1, pageSize = 10, number = "F1", isFinished = true });
        Assert.Equal(1, (int)page.Result["total"]);
        var pageLog = await app.PostAsync("opcFeedRecordOp/pageLog", new { page = 1, pageSize = 50, recordId = record.Id });
        // The log holds at least the failed start, the second start and the end, so 4 is the lower
        // bound checked.
        Assert.True((int)pageLog.Result["total"] >= 4, pageLog.ToString());
    }

    [Fact]
    public async Task ManualFeedRecordsNeedATankPointAndAutomaticOnesStayReadOnly()
    {
        // A record without a current tank point is refused.
        var missing = await app.PostAsync("opcFeedRecord/add", new { batchNo = "M1" });
        Assert.Contains("当前罐号点位不能为空", missing.Message);
        var added = await app.PostAsync("opcFeedRecord/add", new { batchNo = "M1", currentTankPointId = 1 });
        Assert.True(added.Ok, added.ToString());
        // A record added through the endpoint is marked manual.
        Assert.True(Db.Queryable<OpcFeedRecord>().First(u => u.BatchNo == "M1").IsManual);

        // A record inserted straight into the store is not manual, so the update endpoint refuses
        // to change it.
        var auto = new OpcFeedRecord { Id = ++id, CurrentTankPointId = 1, BatchNo = "A1" };
        Db.Insertable(auto).ExecuteCommand();
        var update = await app.PostAsync("opcFeedRecord/update", new { id = auto.Id, currentTankPointId = 1, batchNo = "A2" });
        Assert.Contains("不能修改非人工记录", update.Message);
    }

    [Fact]
    public async Task HistorySnapshotsAReportAndPagesIt()
    {
        // The tank row gives the report something to snapshot.
        Db.Insertable(new Lanvirex.Application.Plc_Area_EquipmentData { Id = ++id, Number = "QGT01-1", Name = "一号罐", WhLocName = "一区" }).ExecuteCommand();
        var add = await app.PostAsync("plcHistoryData/add", new { dataType = "OpcTankInventoryReportService" });
        Assert.True(add.Ok, add.ToString());
        var page = await app.PostAsync("plcHistoryData/page", new { page = 1, pageSize = 10, dataType = "OpcTankInventoryReportService" });
        var snapshotId = (long)page.Result["items"][0]["id"];
        // The page lists snapshots without their data, which is read through the report's own
        // newPage with the snapshot id.
        Assert.Null(page.Result["items"][0]["data"]);

        var items = await app.PostAsync($"opcTankInventoryReport/newPage?id={snapshotId}", new { page = 1, pageSize = 10 });
        Assert.Equal("一号罐", (string)items.Result["items"][0]["tankName"]);

        // A dataType that names no service is refused with its name in the message.
        Assert.Contains("未找到服务: Nope", (await app.PostAsync("plcHistoryData/add", new { dataType = "Nope" })).Message);
        Assert.True((await app.PostAsync("plcHistoryData/delete", new { id = snapshotId })).Ok);
        // Deleting the same snapshot a second time finds nothing.
        Assert.Contains("找不到历史数据", (await app.PostAsync("plcHistoryData/delete", new { id = snapshotId })).Message);
    }
}

/// <summary>On a host of its own: the batch number rule and the feed logs of OpcReadingTests stay out of it.</summary>
public class OpcCycleBatchTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task CycleFeedsIntoTheirOwnTankKeepTheFirstBatchNumber()
    {
        var db = app.Services.GetRequiredService<ISqlSugarClient>();
        // A local counter in its own range, so these ids never meet those from OpcReadingTests.
        long id = 9_200_000;
        // These points set no DataType and return only the new id.
        long Point(string name) { db.Insertable(new OpcDataSetting { Id = ++id, Number = "ns=2;s=CY." + name, Name = name }).ExecuteCommand(); return id; }
        foreach (var (name, value) in new (string, object)[] { ("Start", false), ("End", false), ("Amount", 1), ("Source", "S1"), ("Target", "CY"), ("Liquor", "W1") })
            DeviceNodes.Set("ns=2;s=CY." + name, value);
        var config = new OpcProcessConfig
        {
            Id = ++id, Number = "CY", Name = "循环", BatchOperationType = BatchOperationType.Cycle,
            StartFeedPointId = Point("Start"), EndFeedPointId = Point("End"), SourceTankPointId = Point("Source"),
            TargetTankPointId = Point("Target"), RealTimeFeedAmountPointId = Point("Amount"), TargetTankLiquorPointId = Point("Liquor"),
        };
        db.Insertable(config).ExecuteCommand();
        // The rule has to exist before the first Start, or the first record would get no batch
        // number.
        Assert.True((await app.PostAsync("sysCodeRule/add", new
        {
            number = "OpcFeedRecord_BatchNo", name = "下料批号", entityName = "OpcFeedRecord",
            entries = new object[] { new { seq = 1, elementType = 0, elementValue = "PL" }, new { seq = 2, elementType = 3, length = 3 } },
        })).Ok);
        Assert.True((await app.PostAsync("opcFeedRecordOp/subscription")).Ok);

        // The target tank is the config's own: the first feed gets a new batch number, the later ones take it once.
        List<OpcFeedRecord> Records(bool finished) => db.Queryable<OpcFeedRecord>().Where(u => u.CurrentTankPointId == config.Id && u.FeedStartStatus && u.IsFinished == finished).ToList();
        // Each cycle opens one record on Start, closes it on End, and resets both signals so the
        // next Start is a new rising edge.
        for (var i = 1; i <= 3; i++)
        {
            DeviceNodes.Set("ns=2;s=CY.Start", true);
            // Exactly one unfinished record at a time shows that each cycle opens only one.
            await OpcReadingTests.WaitFor(() => Records(false), u => u.Count == 1);
            DeviceNodes.Set("ns=2;s=CY.End", true);
            await OpcReadingTests.WaitFor(() => Records(true), u => u.Count == i);
            DeviceNodes.Set("ns=2;s=CY.Start", false); DeviceNodes.Set("ns=2;s=CY.End", false);
        }
        // All three finished records carry the batch number of the first.
        Assert.Equal(["PL001", "PL001", "PL001"], Records(true).Select(u => u.BatchNo));
    }
}
