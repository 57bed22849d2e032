/*
 * Serves dashboard data over HTTP endpoints. One endpoint reports today's alarm state for each
 * piece-type data point; three others report seven-day inbound and outbound figures for the
 * packaging, blend and combined lines. AlarmList loads the data-point settings, fetches today's
 * OpcChangeEvent rows in a single query and hands each number to CalculateAlarmInfo, which replays
 * that number's events in time order. The weekly endpoints first find the OpcDataSetting numbers
 * configured for given warehouse locations and business types. They then call a per-day helper
 * seven times, oldest day first. Each helper reads that day's OpcData split table, takes the first
 * and last Value == 1 sample per number, and passes them with the day's output object to Process
 * methods; the quantities on that object become one chart row keyed by weekday abbreviation.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Magicodes.ExporterAndImporter.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Service.GoView.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Service.GoView
{
    [ApiDescriptionSettings("看板", Name = "SmartParkCommand", Order = 100)]
    [AllowAnonymous]
    [Idempotent(IntervalTime = 50)]
    public partial class SmartParkCommandService : IDynamicApiController, ITransient
    {
        /// <summary>
        /// General SqlSugar client, used for the joined setting queries and for the day-split
        /// OpcData tables.
        /// </summary>
        private readonly ISqlSugarClient _db;
        /// <summary>
        /// Repository over OpcChangeEvent; only AlarmList reads it, to load today's state-change
        /// events.
        /// </summary>
        private readonly SqlSugarRepository<OpcChangeEvent> _rep;

        /// <summary>
        /// Both dependencies are injected; the class keeps no other state, so calls do not affect
        /// one another.
        /// </summary>
        public SmartParkCommandService(ISqlSugarClient db, SqlSugarRepository<OpcChangeEvent> rep)
        {
            _db = db;
            _rep = rep;
        }

        /// <summary>
        /// 异常展示界面
        /// </summary>
        [HttpPost("alarmList")]
        public async Task<List<List<string>>> AlarmList()
        {
            // 今日数据查询
            var createTimeBegin = DateTime.Today;
            // The window runs from today's midnight to 23:59:59 of the same day. For example, on
            // day D it covers D 00:00:00 through D 23:59:59, compared against CreateTime.
            var createTimeEnd = DateTime.Today.AddDays(1).AddSeconds(-1);

            // 获取所有件侧设备
            var pieceSideEquipments = await _db.Queryable<OpcDataSetting>()
                .LeftJoin<EngEquipment>((t1, t2) => t1.EquipmentId == t2.Id)
                .Where((t1, t2) => t1.DataPointType == DataPointType.Piece)
                .Select((t1, t2) => new { t1.Number, EquipmentName = t2.Name })
                .ToListAsync();

            // These numbers feed the IN filter below, so events are only loaded for piece-type
            // data points and are filtered again per number in CalculateAlarmInfo.
            var numbers = pieceSideEquipments.Select(r => r.Number).ToList();

            // 查询今日所有状态变化事件
            var changeEvents = await _rep.AsQueryable()
                .Where(r => r.CreateTime >= createTimeBegin && r.CreateTime <= createTimeEnd && numbers.Contains(r.Number))
                .ToListAsync();

            // Each inner list is one display row of four strings: alarm start time, equipment
            // name, state ("0" or "1") and display number.
            var result = new List<List<string>>();

            // Rows follow the order returned by the settings query; nothing is sorted here. Only
            // the start time and the state are taken from the tuple.
            foreach (var equip in pieceSideEquipments)
            {
                // 计算溢料报警信息
                var (lastStartTime, lastEndTime, lastAlarmDuration, _, state) = CalculateAlarmInfo(equip.Number, changeEvents);

                // 如果最后溢料开始时间在今天，则添加到结果中
                if (lastStartTime.HasValue)
                {
                    // Only the segment after the last '|' is shown. For example, "L1|P03" becomes
                    // "P03", while a number without '|' is shown unchanged.
                    var displayNumber = equip.Number.Contains('|') ? equip.Number.Split('|').Last() : equip.Number;

                    // A number reaches this point only if it had at least one 发生变化 event today.
                    // Recovered equipment is therefore still listed, with state "0".
                    result.Add(new List<string>
                {
                    lastStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                    equip.EquipmentName ?? "",
                    state.ToString(),
                    displayNumber
                });
                }
            }

            // Equipment with no 发生变化 event today is left out, so an empty list means no piece-type
            // point changed today.
            return result;
        }

        /// <summary>
        /// Replays the events for one number in CreateTime order and returns the last alarm start,
        /// the last recovery time, the last duration, the count of 发生变化 events and a 0/1 state.
        /// Example: 08:00 发生变化, 08:10 恢复正常, 09:00 发生变化 gives start 09:00, end null, duration now
        /// minus 09:00, count 2, state 1.
        /// </summary>
        [NonAction]
        private (DateTime? lastAlarmStartTime, DateTime? lastAlarmEndTime, TimeSpan? lastAlarmDuration, int secondCount, int state) CalculateAlarmInfo(string number, List<OpcChangeEvent> changeEvents)
        {
            // When no events were loaded at all, an all-empty tuple is returned; AlarmList then
            // skips every equipment because the start time is null.
            if (changeEvents == null || !changeEvents.Any())
            {
                // The same values also result when events exist but none belong to this number:
                // the loop does not run and lastRecord stays null.
                return (null, null, null, 0, 0);
            }

            // Counts every 发生变化 event for this number today, including ones that were later
            // recovered.
            int secondCount = 0;
            DateTime? currentStartTime = null;
            DateTime? lastAlarmEndTime = null;
            TimeSpan? lastAlarmDuration = null;

            // Events are sorted by CreateTime, but the times stored in the tuple come from
            // ChangeTime.
            var records = changeEvents
                .Where(r => r.Number == number)
                .OrderBy(r => r.CreateTime)
                .ToList();

            foreach (var record in records)
            {
                // A 发生变化 event starts a new alarm and replaces any earlier start, so only the
                // latest alarm survives the loop.
                if (record.OpcDataEventType == OpcDataEventType.发生变化)
                {
                    // 增长：开始新的报警
                    secondCount++;
                    // The start is not cleared on recovery, so after 发生变化 then 恢复正常 the returned
                    // start is still the earlier alarm's start.
                    currentStartTime = record.ChangeTime;
                    // Clearing the end time means a new alarm with no recovery yet reports a null
                    // end, which the final check relies on.
                    lastAlarmEndTime = null;
                }
                else if (record.OpcDataEventType == OpcDataEventType.恢复正常)
                {
                    // 恢复：报警结束
                    lastAlarmEndTime = record.ChangeTime;

                    // A recovery with no earlier start for this number today (an alarm that began
                    // before midnight) records an end time but no duration.
                    if (currentStartTime.HasValue)
                    {
                        // Example: start 08:00 and recovery 08:10 give a duration of 00:10:00,
                        // which a later recovery overwrites.
                        lastAlarmDuration = lastAlarmEndTime.Value - currentStartTime.Value;
                    }
                }
            }

            // 检查最后状态：如果最后是发生变化，说明报警仍在持续
            var lastRecord = records.LastOrDefault();
            // The state is judged only from the last record in time order, not from the count or
            // the durations.
            int state = 0; // 0：正常 1：异常

            if (lastRecord != null)
            {
                // A trailing 发生变化 means the alarm is still open at the time of the call.
                if (lastRecord.OpcDataEventType == OpcDataEventType.发生变化)
                {
                    state = 1;
                    // 最后是发生变化，报警仍在持续
                    if (lastAlarmEndTime == null && currentStartTime != null)
                    {
                        // An open alarm's duration is measured to the current clock. Example: a
                        // start at 09:00 queried at 09:45 gives 00:45:00.
                        lastAlarmDuration = DateTime.Now - currentStartTime.Value;
                    }
                }
                else if (lastRecord.OpcDataEventType == OpcDataEventType.恢复正常)
                {
                    // A trailing 恢复正常 leaves the state at 0 even if earlier alarms occurred today.
                    state = 0;
                }
            }

            // The first element is the latest alarm start; AlarmList uses it both as the inclusion
            // test and as the displayed time.
            return (currentStartTime, lastAlarmEndTime, lastAlarmDuration, secondCount, state);
        }

        /// <summary>
        /// 包装机出入线情况
        /// </summary>
        /// <returns></returns>
        [HttpPost("packageInOutWeekly")]
        public async Task<PackageInOutWeeklyOutput> PackageInOutWeekly()
        {
            // 1. 一次性查询所有相关数据
            var baseData = await _db.Queryable<BdStockTypeMaintenance>()
                .LeftJoin<OpcDataSetting>((bstm, ods) => bstm.Number == ods.Number)
                .LeftJoin<BdWhLoc>((bstm, ods, bwl) => bstm.WhLocId == bwl.Id)
                .Where((bstm, ods, bwl) => bwl.Number == "KQ002")
                .Where((bstm, ods, bwl) => bstm.BusinessType == OpcBusinessType.包装入库出库 || bstm.BusinessType == OpcBusinessType.包装入库出库反馈)
                .Select((bstm, ods, bwl) => new StockTypeData
                {
                    Number = ods.Number,
                    BusinessType = bstm.BusinessType,
                    InOutBiz = bstm.InOutBiz
                })
                .ToListAsync();

            // With no configured numbers the day queries are skipped entirely, and only the header
            // row comes back.
            if (!baseData.Any())
            {
                // Dimensions keeps the same three column names as the full result, so the consumer
                // gets a consistent header with an empty Source.
                return new PackageInOutWeeklyOutput { Dimensions = new List<string> { "product", "包装入库", "包装出库" }, Source = new List<Dictionary<string, object>>() };
            }

            // Distinct is applied because one number may be configured under both business types;
            // the day helpers still match each number to the first baseData row only.
            var numbers = baseData.Select(x => x.Number).Distinct().ToList();

            // 2. 计算本周日期范围
            var endDate = DateTime.Today;
            // The range is today plus the six days before it. For example, if today is Wednesday
            // it runs from last Thursday through today.
            var startDate = endDate.AddDays(-6);

            // 3. 遍历每一天
            var dailyResults = new List<DailyInOutData>();
            // The loop runs seven times, oldest day first, and each pass issues its own pair of
            // queries against that day's table.
            for (var date = startDate; date <= endDate; date = date.AddDays(1))
            {
                var dayStart = date.Date;
                // The day ends one millisecond before the next midnight, so samples stamped at
                // 23:59:59.5 are still counted.
                var dayEnd = date.Date.AddDays(1).AddMilliseconds(-1);

                // Days are awaited one after another; dailyResults ends up in chronological order.
                var dailyData = await GetDailyMinMaxAsync(numbers, dayStart, dayEnd, baseData);
                dailyResults.Add(dailyData);
            }

            // 4. 构建返回结果
            var output = new PackageInOutWeeklyOutput
            {
                Dimensions = new List<string> { "product", "包装入库", "包装出库" },
                Source = new List<Dictionary<string, object>>()
            };

            // The array is indexed by DayOfWeek, whose numbering starts at Sunday = 0, so the
            // order must stay Sunday first.
            var dayNames = new[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };

            foreach (var daily in dailyResults)
            {
                // Example: a day falling on a Tuesday has DayOfWeek value 2, which selects "Tue".
                var dayName = dayNames[(int)daily.Date.DayOfWeek];
                var dict = new Dictionary<string, object>
        {
            { "product", dayName },
            { "包装入库", daily.PackageInQty },
            { "包装出库", daily.PackageOutQty }
        };
                // Each dictionary is one chart row whose keys match the Dimensions entries
                // exactly.
                output.Source.Add(dict);
            }

            // Source holds exactly seven rows, with the last row being today.
            return output;
        }

        /// <summary>
        /// 混出入线情况
        /// </summary>
        /// <returns></returns>
        [HttpPost("blendInOutWeekly")]
        public async Task<PackageInOutWeeklyOutput> BlendInOutWeekly()
        {
            // 1. 一次性查询所有相关数据

            var baseData = await _db.Queryable<BdStockTypeMaintenance>()
                .LeftJoin<OpcDataSetting>((bstm, ods) => bstm.Number == ods.Number)
                .LeftJoin<BdWhLoc>((bstm, ods, bwl) => bstm.WhLocId == bwl.Id)
                .Where((bstm, ods, bwl) => bwl.Number == "KQ001")
                .Where((bstm, ods, bwl) => bstm.BusinessType == OpcBusinessType.混合入库 || bstm.BusinessType == OpcBusinessType.混合入库反馈)
                .Select((bstm, ods, bwl) => new StockTypeData
                {
                    Number = ods.Number,
                    BusinessType = bstm.BusinessType,
                    InOutBiz = bstm.InOutBiz
                })
                .ToListAsync();

            // Same flow as PackageInOutWeekly, but for location "KQ001" and the 混合入库 business
            // types, with blend column names.
            if (!baseData.Any())
            {
                // The empty-result header uses the same column names as the full blend output
                // below.
                return new PackageInOutWeeklyOutput { Dimensions = new List<string> { "product", "勾调入库", "勾调出库" }, Source = new List<Dictionary<string, object>>() };
            }

            // Numbers are deduplicated before being used in the per-day IN filters.
            var numbers = baseData.Select(x => x.Number).Distinct().ToList();

            // 2. 计算本周日期范围
            var endDate = DateTime.Today;
            // Seven days inclusive, ending today, as in the packaging endpoint.
            var startDate = endDate.AddDays(-6);

            // 3. 遍历每一天
            var dailyResults = new List<DailyBlendInOutData>();
            for (var date = startDate; date <= endDate; date = date.AddDays(1))
            {
                var dayStart = date.Date;
                var dayEnd = date.Date.AddDays(1).AddMilliseconds(-1);

                // Delegates to the blend variant, which fills BlendInQty and BlendOutQty via its
                // own Process methods.
                var dailyData = await GetDailyBlendMinMaxAsync(numbers, dayStart, dayEnd, baseData);
                dailyResults.Add(dailyData);
            }

            // 4. 构建返回结果
            var output = new PackageInOutWeeklyOutput
            {
                Dimensions = new List<string> { "product", "勾调入库", "勾调出库" },
                Source = new List<Dictionary<string, object>>()
            };

            var dayNames = new[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };

            foreach (var daily in dailyResults)
            {
                // Weekday labels come from the same Sunday-first lookup.
                var dayName = dayNames[(int)daily.Date.DayOfWeek];
                var dict = new Dictionary<string, object>
        {
            { "product", dayName },
            { "勾调入库", daily.BlendInQty },
            { "勾调出库", daily.BlendOutQty }
        };
                output.Source.Add(dict);
            }

            // Seven rows, oldest first, keyed by the blend column names.
            return output;
        }

        /// <summary>
        /// 出入线汇总情况
        /// </summary>
        /// <returns></returns>
        [HttpPost("totalInOutWeekly")]
        public async Task<PackageInOutWeeklyOutput> TotalInOutWeekly()
        {
            // 1. 一次性查询所有相关数据

            var baseData = await _db.Queryable<BdStockTypeMaintenance>()
                .LeftJoin<OpcDataSetting>((bstm, ods) => bstm.Number == ods.Number)
                .LeftJoin<BdWhLoc>((bstm, ods, bwl) => bstm.WhLocId == bwl.Id)
                .Where((bstm, ods, bwl) => bwl.Number == "KQ001" || bwl.Number == "KQ002")
                .Where((bstm, ods, bwl) => bstm.BusinessType == OpcBusinessType.混合入库 || bstm.BusinessType == OpcBusinessType.混合入库反馈 || bstm.BusinessType == OpcBusinessType.包装入库出库 || bstm.BusinessType == OpcBusinessType.包装入库出库反馈)
                .Select((bstm, ods, bwl) => new StockTypeData
                {
                    Number = ods.Number,
                    BusinessType = bstm.BusinessType,
                    InOutBiz = bstm.InOutBiz
                })
                .ToListAsync();

            // Covers both locations and all four business types, so a number configured for either
            // line is included.
            if (!baseData.Any())
            {
                // The empty case returns the combined column headers with no rows.
                return new PackageInOutWeeklyOutput { Dimensions = new List<string> { "product", "入库", "出库" }, Source = new List<Dictionary<string, object>>() };
            }

            // A number configured for both lines appears once here.
            var numbers = baseData.Select(x => x.Number).Distinct().ToList();

            // 2. 计算本周日期范围
            var endDate = DateTime.Today;
            var startDate = endDate.AddDays(-6);

            // 3. 遍历每一天
            var dailyResults = new List<DailyTotalInOutData>();
            for (var date = startDate; date <= endDate; date = date.AddDays(1))
            {
                var dayStart = date.Date;
                var dayEnd = date.Date.AddDays(1).AddMilliseconds(-1);

                // The total variant fills TotalInQty and TotalOutQty on a DailyTotalInOutData for
                // each day.
                var dailyData = await GetDailyTotalMinMaxAsync(numbers, dayStart, dayEnd, baseData);
                dailyResults.Add(dailyData);
            }

            // 4. 构建返回结果
            var output = new PackageInOutWeeklyOutput
            {
                Dimensions = new List<string> { "product", "入库", "出库" },
                Source = new List<Dictionary<string, object>>()
            };

            var dayNames = new[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };

            foreach (var daily in dailyResults)
            {
                var dayName = dayNames[(int)daily.Date.DayOfWeek];
                var dict = new Dictionary<string, object>
        {
            { "product", dayName },
            { "入库", daily.TotalInQty },
            { "出库", daily.TotalOutQty }
        };
                // Row keys must match the "入库" and "出库" dimensions for the values to line up.
                output.Source.Add(dict);
            }

            // Result shape is identical to the other two weekly endpoints, differing only in
            // column names.
            return output;
        }

        /// <summary>
        /// For one day, finds each number's earliest and latest Value == 1 sample, loads those
        /// rows, and passes the chosen row with its stock-type setting and the day's output object
        /// to ProcessInboundData or ProcessOutboundData.
        /// </summary>
        [NonAction]
        private async Task<DailyInOutData> GetDailyMinMaxAsync(List<string> numbers, DateTime dayStart, DateTime dayEnd, List<StockTypeData> baseData)
        {
            // The split table name is the one of the queried day, so each day of the seven-day range
            // is read from its own table.
            var tableName = _db.SplitHelper<OpcData>().GetTableName(dayStart);

            // 批量查询所有最小最大时间
            var minMaxTimes = await _db.Queryable<OpcData>()
                .SplitTable(tabs => tabs.InTableNames(tableName))
                .Where(t => numbers.Contains(t.Number) && t.Value == 1 && t.CreateTime >= dayStart && t.CreateTime <= dayEnd)
                .GroupBy("NUMBER, DATE_FORMAT(CREATE_TIME, '%Y-%m-%d')")
                .Select(t => new { t.Number, MinTime = SqlFunc.AggregateMin(t.CreateTime), MaxTime = SqlFunc.AggregateMax(t.CreateTime) })
                .ToListAsync();

            // 2. 批量查询所有数据（使用IN和时间范围条件）
            var validTimes = minMaxTimes.Where(x => x.MinTime != default && x.MaxTime != default).ToList();
            // The timestamp lists are flattened across numbers, so the follow-up query can return
            // rows of one number that share a timestamp with another; the matching below therefore
            // also checks Number.
            var minTimes = validTimes.Select(x => x.MinTime).ToList();
            var maxTimes = validTimes.Select(x => x.MaxTime).ToList();

            // Fetches only rows whose time equals some group's minimum or maximum, instead of the
            // whole day's samples.
            var uninOpcData = await _db.Queryable<OpcData>()
                .SplitTable(tabs => tabs.InTableNames(tableName))
                .Where(t => numbers.Contains(t.Number) && t.Value == 1 && t.CreateTime >= dayStart && t.CreateTime <= dayEnd)
                .Where(t => minTimes.Contains(t.CreateTime) || maxTimes.Contains(t.CreateTime))
                .ToListAsync();

            // Collects, for each number, the row at its minimum time and the row at its maximum
            // time.
            var opcDataList = new List<OpcData>();

            foreach (var record in minMaxTimes)
            {
                if (record.MinTime != default)
                {
                    // 查询第一条时间的数据
                    var minTimePredicate = uninOpcData
                        .Where(r => r.Number == record.Number && r.CreateTime == record.MinTime)
                        .FirstOrDefault();
                    // The first row found at that timestamp is taken; other rows of the same
                    // number with an identical CreateTime are ignored.
                    opcDataList.Add(minTimePredicate);
                }

                if (record.MaxTime != default)
                {
                    // 查询最后一条时间的数据
                    var maxTimePredicate = uninOpcData
                        .Where(r => r.Number == record.Number && r.CreateTime == record.MaxTime)
                        .FirstOrDefault();
                    // When a number has a single sample, its min and max times are equal and the
                    // same row object is added twice here.
                    opcDataList.Add(maxTimePredicate);
                }
            }

            // Distinct drops the repeated entry produced when min equals max for a number.
            var opcDataList2 = opcDataList.Distinct().ToList();

            // 5. 数据分析（在内存中进行）
            var output = new DailyInOutData { Date = dayStart };

            foreach (var record in minMaxTimes)
            {
                if (record.MinTime != default && record.MaxTime != default)
                {
                    // lastData holds the row at the earliest time and firstData the row at the
                    // latest time, following the names as they stand.
                    var lastData = opcDataList2.FirstOrDefault(x => x.Number == record.Number && x.CreateTime == record.MinTime);
                    var firstData = opcDataList2.FirstOrDefault(x => x.Number == record.Number && x.CreateTime == record.MaxTime);

                    // The first configured stock-type row for the number decides how the sample is
                    // handled.
                    var matchedStock = baseData.FirstOrDefault(x => x.Number == record.Number);
                    if (matchedStock == null) continue;

                    // 入库逻辑
                    if (firstData.CreateTime > lastData.CreateTime)
                    {
                        // Runs when the latest time is strictly after the earliest. Example:
                        // samples at 08:00, 12:00 and 17:30 pass the 17:30 row, while a single
                        // 10:00 sample triggers neither call.
                        ProcessInboundData(matchedStock, firstData, output);
                    }
                    // 出库逻辑
                    if (firstData.CreateTime < lastData.CreateTime)
                    {
                        ProcessOutboundData(matchedStock, lastData, output);
                    }
                }
            }

            // Quantities stay at the DailyInOutData defaults for numbers that had no qualifying
            // samples that day.
            return output;
        }

        /// <summary>
        /// Same two-query min/max procedure as GetDailyMinMaxAsync, but it reports into
        /// DailyBlendInOutData through the blend Process methods.
        /// </summary>
        [NonAction]
        private async Task<DailyBlendInOutData> GetDailyBlendMinMaxAsync(List<string> numbers, DateTime dayStart, DateTime dayEnd, List<StockTypeData> baseData)
        {
            // Reads only the split table of dayStart, so each call touches one table.
            var tableName = _db.SplitHelper<OpcData>().GetTableName(dayStart);

            // 批量查询所有最小最大时间
            var minMaxTimes = await _db.Queryable<OpcData>()
                .SplitTable(tabs => tabs.InTableNames(tableName))
                .Where(t => numbers.Contains(t.Number) && t.Value == 1 && t.CreateTime >= dayStart && t.CreateTime <= dayEnd)
                .GroupBy("NUMBER, DATE_FORMAT(CREATE_TIME, '%Y-%m-%d')")
                .Select(t => new { t.Number, MinTime = SqlFunc.AggregateMin(t.CreateTime), MaxTime = SqlFunc.AggregateMax(t.CreateTime) })
                .ToListAsync();

            // 2. 批量查询所有数据（使用IN和时间范围条件）
            var validTimes = minMaxTimes.Where(x => x.MinTime != default && x.MaxTime != default).ToList();
            // Timestamps from all numbers are pooled for the IN filters below.
            var minTimes = validTimes.Select(x => x.MinTime).ToList();
            var maxTimes = validTimes.Select(x => x.MaxTime).ToList();

            // Rows are narrowed to the grouped minimum and maximum timestamps of the day.
            var uninOpcData = await _db.Queryable<OpcData>()
                .SplitTable(tabs => tabs.InTableNames(tableName))
                .Where(t => numbers.Contains(t.Number) && t.Value == 1 && t.CreateTime >= dayStart && t.CreateTime <= dayEnd)
                .Where(t => minTimes.Contains(t.CreateTime) || maxTimes.Contains(t.CreateTime))
                .ToListAsync();

            var opcDataList = new List<OpcData>();

            foreach (var record in minMaxTimes)
            {
                if (record.MinTime != default)
                {
                    // 查询第一条时间的数据
                    var minTimePredicate = uninOpcData
                        .Where(r => r.Number == record.Number && r.CreateTime == record.MinTime)
                        .FirstOrDefault();
                    // The first row at the minimum time is kept for this number.
                    opcDataList.Add(minTimePredicate);
                }

                if (record.MaxTime != default)
                {
                    // 查询最后一条时间的数据
                    var maxTimePredicate = uninOpcData
                        .Where(r => r.Number == record.Number && r.CreateTime == record.MaxTime)
                        .FirstOrDefault();
                    // When min equals max this adds the same row again, which Distinct removes.
                    opcDataList.Add(maxTimePredicate);
                }
            }

            // Removes the duplicate entry that single-sample numbers produce.
            var opcDataList2 = opcDataList.Distinct().ToList();

            // 5. 数据分析（在内存中进行）
            var output = new DailyBlendInOutData { Date = dayStart };

            foreach (var record in minMaxTimes)
            {
                if (record.MinTime != default && record.MaxTime != default)
                {
                    // The row at MinTime goes into lastData and the row at MaxTime into firstData.
                    var lastData = opcDataList2.FirstOrDefault(x => x.Number == record.Number && x.CreateTime == record.MinTime);
                    var firstData = opcDataList2.FirstOrDefault(x => x.Number == record.Number && x.CreateTime == record.MaxTime);

                    var matchedStock = baseData.FirstOrDefault(x => x.Number == record.Number);
                    // Numbers without a configured stock-type row are skipped.
                    if (matchedStock == null) continue;

                    // 入库逻辑
                    if (firstData.CreateTime > lastData.CreateTime)
                    {
                        // Runs only when the number had samples at two or more distinct times that
                        // day.
                        ProcessBlendInboundData(matchedStock, firstData, output);
                    }
                    // 出库逻辑
                    if (firstData.CreateTime < lastData.CreateTime)
                    {
                        ProcessBlendOutboundData(matchedStock, lastData, output);
                    }
                }
            }

            // Each day's blend quantities are whatever the Process calls accumulated on this
            // object.
            return output;
        }

        /// <summary>
        /// Combined variant of the same per-day procedure, reporting into DailyTotalInOutData.
        /// </summary>
        [NonAction]
        private async Task<DailyTotalInOutData> GetDailyTotalMinMaxAsync(List<string> numbers, DateTime dayStart, DateTime dayEnd, List<StockTypeData> baseData)
        {
            // The table is chosen from dayStart, matching the one-day time filter.
            var tableName = _db.SplitHelper<OpcData>().GetTableName(dayStart);

            // 批量查询所有最小最大时间
            var minMaxTimes = await _db.Queryable<OpcData>()
                .SplitTable(tabs => tabs.InTableNames(tableName))
                .Where(t => numbers.Contains(t.Number) && t.Value == 1 && t.CreateTime >= dayStart && t.CreateTime <= dayEnd)
                .GroupBy("NUMBER, DATE_FORMAT(CREATE_TIME, '%Y-%m-%d')")
                .Select(t => new { t.Number, MinTime = SqlFunc.AggregateMin(t.CreateTime), MaxTime = SqlFunc.AggregateMax(t.CreateTime) })
                .ToListAsync();

            // 2. 批量查询所有数据（使用IN和时间范围条件）
            var validTimes = minMaxTimes.Where(x => x.MinTime != default && x.MaxTime != default).ToList();
            // The minimum and maximum timestamps of all numbers are pooled into two lists.
            var minTimes = validTimes.Select(x => x.MinTime).ToList();
            var maxTimes = validTimes.Select(x => x.MaxTime).ToList();

            // Loads only the rows at those boundary timestamps from the day's table.
            var uninOpcData = await _db.Queryable<OpcData>()
                .SplitTable(tabs => tabs.InTableNames(tableName))
                .Where(t => numbers.Contains(t.Number) && t.Value == 1 && t.CreateTime >= dayStart && t.CreateTime <= dayEnd)
                .Where(t => minTimes.Contains(t.CreateTime) || maxTimes.Contains(t.CreateTime))
                .ToListAsync();

            var opcDataList = new List<OpcData>();

            foreach (var record in minMaxTimes)
            {
                if (record.MinTime != default)
                {
                    // 查询第一条时间的数据
                    var minTimePredicate = uninOpcData
                        .Where(r => r.Number == record.Number && r.CreateTime == record.MinTime)
                        .FirstOrDefault();
                    // The earliest-time row is recorded for each number that has one.
                    opcDataList.Add(minTimePredicate);
                }

                if (record.MaxTime != default)
                {
                    // 查询最后一条时间的数据
                    var maxTimePredicate = uninOpcData
                        .Where(r => r.Number == record.Number && r.CreateTime == record.MaxTime)
                        .FirstOrDefault();
                    // The latest-time row is added even when it is the same row as the earliest.
                    opcDataList.Add(maxTimePredicate);
                }
            }

            // Collapses the duplicate produced when a number's min and max coincide.
            var opcDataList2 = opcDataList.Distinct().ToList();

            // 5. 数据分析（在内存中进行）
            var output = new DailyTotalInOutData { Date = dayStart };

            foreach (var record in minMaxTimes)
            {
                if (record.MinTime != default && record.MaxTime != default)
                {
                    // Both rows are looked up again by Number and time, so cross-number timestamp
                    // matches are excluded.
                    var lastData = opcDataList2.FirstOrDefault(x => x.Number == record.Number && x.CreateTime == record.MinTime);
                    var firstData = opcDataList2.FirstOrDefault(x => x.Number == record.Number && x.CreateTime == record.MaxTime);

                    // The first matching setting across both locations decides which total is
                    // updated.
                    var matchedStock = baseData.FirstOrDefault(x => x.Number == record.Number);
                    if (matchedStock == null) continue;

                    // 入库逻辑
                    if (firstData.CreateTime > lastData.CreateTime)
                    {
                        // Called with the latest-time row when the day has two or more distinct
                        // sample times.
                        ProcessTotalInboundData(matchedStock, firstData, output);
                    }
                    // 出库逻辑
                    if (firstData.CreateTime < lastData.CreateTime)
                    {
                        ProcessTotalOutboundData(matchedStock, lastData, output);
                    }
                }
            }

            // Holds that day's combined in and out quantities for TotalInOutWeekly.
            return output;
        }
    }
}
