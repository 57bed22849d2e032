/*
 * Serves wallboard data for the filtration board: a rotating list of alarm valves and several
 * stock totals built from OPC readings. Alarm valves come from the current day's alarm reports,
 * which are mapped through tanks to valve numbers, cached for five minutes and handed out one
 * display slot per call. A static request counter shared by every instance sets which slot each
 * call gets. The stock endpoints repeat one equipment-group, tank and warehouse-location join to
 * learn which reading numbers belong where. They then read the date-split OPC data table and sum
 * each number's latest value, using one raw SQL query per hour or per day.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Microsoft.AspNetCore.Authorization;
using Lanvirex.Application.Service.GoView.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;
using SqlSugar;

namespace Lanvirex.Application.Service.GoView;

[ApiDescriptionSettings("看板", Name = "UltraWineFiltration", Order = 100)]
[AllowAnonymous]
[Idempotent(IntervalTime = 50)]
public class UltraWineFiltrationService(ISqlSugarClient db, OpcAlarmReportService opcAlarmReportService, SysCacheService sysCacheService) : IDynamicApiController, ITransient
{
    #region 服务实例
    /// <summary>
    /// Slots per board page: a valid index is 1..25, and the page offset moves forward once every
    /// 25 counted requests.
    /// </summary>
    private const int AlarmValveBatchSize = 25;
    /// <summary>
    /// Static, so every transient instance shares it; it only advances for calls that get past both
    /// early returns.
    /// </summary>
    private static int _alarmValveTotalRequestCount = 0;
    private static readonly object _alarmValveLockObj = new object();
    #endregion

    #region 异常报警阀门（详情）
    /// <summary>
    /// 异常报警阀门（详情）
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    [HttpPost("alarmValve")]
    public async Task<AlarmValveItem> AlarmValve(int index)
    {
        // An out-of-range slot gets a transparent blank cell without reading the cache or moving
        // the counter.
        if (index < 1 || index > AlarmValveBatchSize)
        {
            return new AlarmValveItem() { Name = " ", BackgroundColor = "transparent", FontColor = "transparent" };
        }

        var allValves = await GetCachedAllAlarmValves();
        // No valves means a blank cell, and the counter stays where it is.
        if (allValves.Count == 0)
        {
            return new AlarmValveItem() { Name = " ", BackgroundColor = "transparent", FontColor = "transparent" };
        }

        int valveIndex;
        lock (_alarmValveLockObj)
        {
            // Integer division groups every 25 requests into one page, so a board fetching slots
            // 1..25 in turn shares one offset. Example: counter 60 with 12 valves gives 60/25=2,
            // 2*25=50, 50%12=2, and index 3 then yields 2+3-1=4.
            valveIndex = _alarmValveTotalRequestCount / AlarmValveBatchSize * AlarmValveBatchSize % allValves.Count + index - 1;
            // The offset is below Count but index-1 can add up to 24, so the sum can pass the end.
            // A single modulo brings it back: offset 2 with index 25 and 12 valves gives 26%12=2.
            if (valveIndex >= allValves.Count)
            {
                valveIndex %= allValves.Count;
            }
            _alarmValveTotalRequestCount++;
        }

        // Entries with an empty or single-space name are shown as transparent blanks rather than
        // returned.
        if (allValves.Count > valveIndex && !string.IsNullOrEmpty(allValves[valveIndex].Name) && allValves[valveIndex].Name != " ")
        {
            return allValves[valveIndex];
        }

        return new AlarmValveItem() { Name = " ", BackgroundColor = "transparent", FontColor = "transparent" };
    }

    /// <summary>
    /// 获取缓存的全部报警阀门
    /// </summary>
    /// <returns></returns>
    [NonAction]
    private async Task<List<AlarmValveItem>> GetCachedAllAlarmValves()
    {
        // A cache hit returns the stored list, which can be up to five minutes old.
        var cached = sysCacheService.Get<List<AlarmValveItem>>("UltraWineFiltration:AllAlarmValves:V2");
        if (cached != null)
        {
            return cached;
        }

        var allValves = new List<AlarmValveItem>();
        // endTime is the last second of today and beginTime is the last second of yesterday, so
        // the window covers today's reports.
        var endTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
        var beginTime = endTime.AddDays(-1);
        var reportInput = new OpcAlarmReportInput()
        {
            CreateTimeBegin = beginTime,
            CreateTimeEnd = endTime,
            Page = 1,
            PageSize = 1000
        };
        // Only the first page of up to 1000 reports is used; anything beyond it is not considered.
        var reports = await opcAlarmReportService.PageAsync(reportInput);

        var tankNumbers = reports.Items.Where(x => !string.IsNullOrEmpty(x.TankNumber)).Select(x => x.TankNumber).Distinct().ToList();
        var tankValveMap = new Dictionary<string, string>();
        if (tankNumbers.Count > 0)
        {
            // Finds the tanks whose Number matches a reported tank number, keeping only Id and
            // Number.
            var tanks = await db.Queryable<BdTank>().Where(x => tankNumbers.Contains(x.Number)).Select(x => new { x.Id, x.Number }).ToListAsync();
            var tankIds = tanks.Select(x => x.Id).ToList();
            if (tankIds.Count > 0)
            {
                var valves = await db.Queryable<BdValve>().Where(x => tankIds.Contains(x.TankId.Value)).Select(x => new { x.TankId, x.Number }).ToListAsync();
                var tankIdNumberMap = tanks.ToDictionary(x => x.Id, x => x.Number);
                foreach (var valve in valves)
                {
                    if (valve.TankId.HasValue && tankIdNumberMap.TryGetValue(valve.TankId.Value, out var tankNumber) && !string.IsNullOrEmpty(valve.Number))
                    {
                        // When a tank has several valves, the last one returned overwrites the
                        // others, so each tank maps to one valve number.
                        tankValveMap[tankNumber] = valve.Number;
                    }
                }
            }
        }

        var items = new List<AlarmValveItem>();
        var addedValves = new HashSet<string>();
        // When several reports lead to the same valve, only the first one seen is added, so this
        // descending HandleStatus order decides which status sets that valve's color.
        foreach (var report in reports.Items.OrderByDescending(x => x.HandleStatus).ToList())
        {
            if (!string.IsNullOrEmpty(report.TankNumber) && tankValveMap.TryGetValue(report.TankNumber, out var valveNumber) && !addedValves.Contains(valveNumber))
            {
                addedValves.Add(valveNumber);
                // Unhandled reports get one background color and any other status gets the other;
                // the font is always black.
                items.Add(new AlarmValveItem()
                {
                    Name = valveNumber,
                    BackgroundColor = report.HandleStatus == OpcDataHandleStatus.Unhandled ? "#5EAE25C7" : "#E3E300FC",
                    FontColor = "#000000"
                });
            }
        }

        allValves.AddRange(items);
        // An empty list is cached as well, so AlarmValve returns blank cells until that entry
        // expires.
        sysCacheService.Set("UltraWineFiltration:AllAlarmValves:V2", allValves, TimeSpan.FromMinutes(5));
        return allValves;
    }
    #endregion

    #region 酒厂生成量
    /// <summary>
    /// 酒厂生成量
    /// </summary>
    /// <returns></returns>
    [HttpPost("distributionOfNetWineStock")]
    public async Task<DistributionOfNetWineStockOutPut> DistributionOfNetWineStock()
    {
        // t4 is the group equipment of t1, and the group's number is matched to a tank number,
        // then to the tank's warehouse location. Each row pairs an OPC setting number with a
        // location number and a tank name.
        var list = await db.Queryable<EngEquipment>()
            .InnerJoin<EngEquipment>((t1, t4) => t1.EquipmentGroupId == t4.Id)
            .InnerJoin<OpcDataSetting>((t1, t4, t2) => t1.Id == t2.EquipmentId)
            .InnerJoin<BdTank>((t1, t4, t2, t3) => t4.Number == t3.Number)
            .InnerJoin<BdWhLoc>((t1, t4, t2, t3, t5) => t3.WhLocId == t5.Id)
            .Select((t1, t4, t2, t3, t5) => new { Number = t2.Number, WhLocNumber = t5.Number, TankName = t3.Name })
            .Distinct()
            .ToListAsync();

        // These are OPC setting numbers used to filter readings, not tank names.
        var tankNames = list.Select(x => x.Number).Distinct().ToList();

        // Only the split table for the current date is read, so readings from earlier days are
        // ignored.
        var tableName = db.SplitHelper<OpcData>().GetTableName(DateTime.Now);
        // Ascending CreateTime lets LastOrDefault in the join below pick each number's latest
        // reading.
        var result = await db.Queryable<OpcData>()
            .SplitTable(tabs => tabs.InTableNames(tableName))
            .Where(x => tankNames.Contains(x.Number))
            .OrderBy(x => x.CreateTime)
            .Select(x => new { x.Number, x.NumericValue })
            .ToListAsync();

        // The left join keeps tanks with no reading at a value of 0; a tank with several readings
        // today contributes its latest one to the sum.
        var stocks = from e in list
                     join o in result on e.Number equals o.Number into os
                     let o = os.LastOrDefault()
                     select new { e.TankName, e.WhLocNumber, Value = o?.NumericValue ?? 0 };

        // Only locations KQ001 and KQ002 are summed; numbers under any other location are left
        // out. A number that appears in several rows is counted once per row.
        var summary = new DistributionOfNetWineStockOutPut
        {
            Networld = stocks.Where(x => x.WhLocNumber == "KQ001").Sum(x => x.Value),   //勾调
            NetTank = stocks.Where(x => x.WhLocNumber == "KQ002").Sum(x => x.Value)       //包装
        };

        return summary;
    }
    #endregion

    #region 酒厂总用量
    /// <summary>
    /// 酒厂总用量
    /// </summary>
    /// <returns></returns>
    [HttpPost("totalUsage")]
    public async Task<TotalUsageOutPut> TotalUsage()
    {
        var list = await db.Queryable<EngEquipment>()
            .InnerJoin<EngEquipment>((t1, t4) => t1.EquipmentGroupId == t4.Id)
            .InnerJoin<OpcDataSetting>((t1, t4, t2) => t1.Id == t2.EquipmentId)
            .InnerJoin<BdTank>((t1, t4, t2, t3) => t4.Number == t3.Number)
            .InnerJoin<BdWhLoc>((t1, t4, t2, t3, t5) => t3.WhLocId == t5.Id)
            .Select((t1, t4, t2, t3, t5) => new { Number = t2.Number, WhLocNumber = t5.Number, TankName = t3.Name })
            .Distinct()
            .ToListAsync();

        var tankNames = list.Select(x => x.Number).Distinct().ToList();

        // DateTime.Today resolves to the same day's table as DateTime.Now.
        var tableName = db.SplitHelper<OpcData>().GetTableName(DateTime.Today);
        var values = await db.Queryable<OpcData>()
            .SplitTable(tabs => tabs.InTableNames(tableName))
            .Where(x => tankNames.Contains(x.Number))
            .Select(x => x.NumericValue)
            .ToListAsync();

        return new TotalUsageOutPut();
    }
    #endregion

    #region 酒厂生成量（每小时）
    /// <summary>
    /// 酒厂生成量（每小时）
    /// </summary>
    /// <returns></returns>
    [HttpPost("totalUsageByHour")]
    public async Task<List<TimeStatsItem>> TotalUsageByHour()
    {
        var today = DateTime.Today;
        // Every hour's query reads today's table, chosen from the current time.
        var tableName = db.SplitHelper<OpcData>().GetTableName(DateTime.Now);

        var list = await db.Queryable<EngEquipment>()
            .InnerJoin<EngEquipment>((t1, t4) => t1.EquipmentGroupId == t4.Id)
            .InnerJoin<OpcDataSetting>((t1, t4, t2) => t1.Id == t2.EquipmentId)
            .InnerJoin<BdTank>((t1, t4, t2, t3) => t4.Number == t3.Number)
            .InnerJoin<BdWhLoc>((t1, t4, t2, t3, t5) => t3.WhLocId == t5.Id)
            .Select((t1, t4, t2, t3, t5) => new { Number = t2.Number, WhLocNumber = t5.Number, TankName = t3.Name })
            .Distinct()
            .ToListAsync();

        var tankNames = list.Select(x => x.Number).Distinct().ToList();
        var data = new List<TimeStatsItem>();

        int currentHour = DateTime.Now.Hour;
        // Holds each number's last seen value, starting at 0, so gaps are carried forward from
        // hour to hour.
        var lastStocks = tankNames.ToDictionary(t => t, t => 0m);
        // 循环处理每个小时
        for (int i = 0; i <= currentHour; i++)
        {
            var hourStart = today.AddHours(i);
            var hourEnd = hourStart.AddHours(1);

            decimal hourTotal = 0;

            // With no configured numbers, every hour is reported as 0.
            if (tankNames.Count > 0)
            {
                // The subquery finds each number's latest CreateTime within the hour, and the join
                // returns that row. The query is not filtered by number, so the loop below selects
                // the configured numbers. The table name is inserted into the text, while the hour
                // bounds go in as parameters.
                var sql = $@"
                    SELECT a.Number, COALESCE(a.NumericValue, 0) AS NumericValue
                    FROM `{tableName}` a
                    INNER JOIN (
                        SELECT Number, MAX(CreateTime) AS MaxTime
                        FROM `{tableName}`
                        WHERE CreateTime >= @hourStart AND CreateTime < @hourEnd
                        GROUP BY Number
                    ) b ON a.Number = b.Number AND a.CreateTime = b.MaxTime
                    WHERE a.CreateTime >= @hourStart AND a.CreateTime < @hourEnd
                ";

                // 执行SQL查询，参数化查询
                var hourlyData = await db.Ado.SqlQueryAsync<object>(sql, new { hourStart = hourStart, hourEnd = hourEnd });

                foreach (var tankName in tankNames)
                {
                    // If two rows share the same latest timestamp, FirstOrDefault takes whichever
                    // comes first. Example: tank A reads 5 in hour 0, nothing in hour 1 and 7 in
                    // hour 2, giving totals of 5, 5 and 7.
                    dynamic valueData = hourlyData.FirstOrDefault(x => ((dynamic)x).Number == tankName);
                    // A tank with no reading in the hour adds its last known stock to that hour's total.
                    if (valueData != null && valueData.NumericValue != null)
                    {
                        // 更新最近一条非空数据
                        lastStocks[tankName] = valueData.NumericValue;
                    }

                    // 累加到时间点汇总
                    hourTotal += lastStocks[tankName];
                }
            }

            // 将本小时各罐数据累加后添加到结果列表
            data.Add(new TimeStatsItem
            {
                Name = @$"{i}：00",
                Value = hourTotal
            });
        }
        return data;
    }
    #endregion

    #region 酒厂生成量（每周）
    /// <summary>
    /// 酒厂生成量（每周）
    /// </summary>
    /// <returns></returns>
    [HttpPost("totalUsageByWeek")]
    public async Task<WeeklyStatsOutPut> TotalUsageByWeek()
    {
        // The window is today plus the six days before it, with the oldest day first.
        var weekStart = DateTime.Today.AddDays(-6);
        var sources = new[] { "包装", "勾调" };

        // 查询所有包装和勾调的罐位罐号
        var list = await db.Queryable<EngEquipment>()
            .InnerJoin<EngEquipment>((t1, t4) => t1.EquipmentGroupId == t4.Id)
            .InnerJoin<OpcDataSetting>((t1, t4, t2) => t1.Id == t2.EquipmentId)
            .InnerJoin<BdTank>((t1, t4, t2, t3) => t4.Number == t3.Number)
            .InnerJoin<BdWhLoc>((t1, t4, t2, t3, t5) => t3.WhLocId == t5.Id)
            .Select((t1, t4, t2, t3, t5) => new { Number = t2.Number, WhLocNumber = t5.Number })
            .Distinct()
            .ToListAsync();

        // The column order for the chart dataset is the product label, then 包装, then 勾调.
        var dimensions = new[] { "product" }.Concat(sources).ToArray();

        WeeklyStatsOutPut groupedData = new WeeklyStatsOutPut { Dimensions = dimensions, Source = [] };

        var weekDays = new[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };

        // 如果没有数据，返回空数据
        if (list.Count == 0)
        {
            // With no configured numbers, seven zero rows keep the chart's seven day labels.
            for (int i = 0; i < 7; i++)
            {
                var date = weekStart.AddDays(i);
                // DayOfWeek counts Sunday as 0, so Sunday maps to (0+6)%7=6, "Sun", and Monday
                // maps to 0, "Mon".
                var dayIndex = ((int)date.DayOfWeek + 6) % 7; // 转换为周一为0的索引
                groupedData.Source.Add(new Dictionary<string, object>
                {
                    ["product"] = weekDays[dayIndex],
                    ["包装"] = 0,
                    ["勾调"] = 0
                });
            }
            return groupedData;
        }

        // 区分包装和勾调的罐位列表
        var packageTanks = list.Where(x => x.WhLocNumber == "KQ002").Select(x => x.Number).ToList(); // WhLocNumber == "包装"
        var networkTanks = list.Where(x => x.WhLocNumber == "KQ001").Select(x => x.Number).ToList(); // WhLocNumber == "勾调"

        for (int dayOffset = 0; dayOffset < 7; dayOffset++)
        {
            var dayStart = weekStart.AddDays(dayOffset);
            var dayEnd = dayStart.AddDays(1);
            var dayIndex = ((int)dayStart.DayOfWeek + 6) % 7; // 转换为周一为0的索引
            var dayName = weekDays[dayIndex];

            // Each day reads its own split table, chosen from that day's date.
            var tableName = db.SplitHelper<OpcData>().GetTableName(dayStart);
            // Returns each number's latest row in that day's whole table.
            var sql = $@"
    SELECT a.Number, COALESCE(a.NumericValue, 0) AS NumericValue
    FROM `{tableName}` a
    INNER JOIN (
        SELECT Number, MAX(CreateTime) AS MaxTime
        FROM `{tableName}`
        GROUP BY Number
    ) b ON a.Number = b.Number AND a.CreateTime = b.MaxTime
";
            var dbData = await db.Ado.SqlQueryAsync<object>(sql, new { dayStart, dayEnd });

            decimal packageSum = 0, networkSum = 0;

            // 只计算包装
            foreach (var number in packageTanks)
            {
                // A number with no row, or a null value, adds nothing to that day; nothing is
                // carried forward as in the hourly figures.
                var data = dbData.FirstOrDefault(x => ((dynamic)x).Number == number);
                if (data != null && ((dynamic)data).NumericValue != null)
                {
                    packageSum += ((dynamic)data).NumericValue;
                }
            }

            foreach (var number in networkTanks)
            {
                var data = dbData.FirstOrDefault(x => ((dynamic)x).Number == number);
                if (data != null && ((dynamic)data).NumericValue != null)
                {
                    networkSum += ((dynamic)data).NumericValue;
                }
            }

            // One row per day keyed by its short day name, ending with today.
            groupedData.Source.Add(new Dictionary<string, object>
            {
                ["product"] = dayName,
                ["包装"] = packageSum,
                ["勾调"] = networkSum,
            });
        }
        
        return groupedData;
    }
    #endregion
}
