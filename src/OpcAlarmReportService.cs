/*
 * Builds a paged alarm report for alarm-type data points over a caller-chosen time window of at
 * most seven days. It first loads the matching points, joined to equipment, equipment group, tank
 * and warehouse location, then loads every change event in the window for those points. Points
 * with events are ranked by event type and latest event time, and those without events come last.
 * The points are then paged in memory. For each point on the page, its events are replayed in time
 * order to get the alarm count, trigger and cancel times, duration and handle status. Two static
 * helpers turn time spans into day, hour, minute and second text.
 */
using Admin.NET.Core;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;
using OpcDemo.Report;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 报警管理
/// </summary>
[ApiDescriptionSettings("OPCUA报表", Name = "OpcAlarmReport", Order = 100)]
public class OpcAlarmReportService : OpcReportBase<OpcAlarmReportInput, OpcAlarmReportOutput>
{
    #region 构造函数
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="serviceProvider">服务提供者</param>
    /// <param name="rep">仓储</param>
    public OpcAlarmReportService(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep)
        : base(serviceProvider, rep)
    {
    }
    #endregion

    /// <summary>
    /// 分页查询报警信息
    /// </summary>
    /// <param name="input">输入参数</param>
    /// <returns>分页结果</returns>
    [HttpPost("page")]
    public override async Task<SqlSugarPagedList<OpcAlarmReportOutput>> PageAsync(OpcAlarmReportInput input)
    {
        // Both bounds are required because they feed the event query's range and the span check
        // below.
        if (!input.CreateTimeBegin.HasValue || !input.CreateTimeEnd.HasValue)
        {
            throw Oops.Bah("需要选择开始和结束时间");
        }
        // TimeSpan.Days counts whole days only. A span of 7 days 23 hours gives 7 and is accepted,
        // while 8 days gives 8 and is rejected.
        if ((input.CreateTimeEnd.Value - input.CreateTimeBegin.Value).Days > 7)
        {
            throw Oops.Bah("开始和结束时间不能大于7天");
        }

        // 构建查询条件
        var query = this.Rep.Change<OpcDataSetting>().AsQueryable()
            .LeftJoin<EngEquipment>((t1, t2) => t1.EquipmentId == t2.Id)
            .LeftJoin<EngEquipment>((t1, t2, t3) => t2.EquipmentGroupId == t3.Id)
            .LeftJoin<BdTank>((t1, t2, t3, t4) => t3.Number == t4.Number)
            .LeftJoin<BdWhLoc>((t1, t2, t3, t4, t5) => t4.WhLocId == t5.Id)
            .Where((t1, t2, t3, t4, t5) => t1.DataPointType == DataPointType.报警)

            .WhereIF(!string.IsNullOrEmpty(input.Number), (t1, t2, t3, t4, t5) => t1.Number.Contains(input.Number))
            .WhereIF(!string.IsNullOrEmpty(input.TankNumber), (t1, t2, t3, t4, t5) => t4.Number.Contains(input.TankNumber))
            .WhereIF(!string.IsNullOrEmpty(input.TankName), (t1, t2, t3, t4, t5) => t4.Name.Contains(input.TankName))
            .WhereIF(!string.IsNullOrEmpty(input.WhLocName), (t1, t2, t3, t4, t5) => t5.Name.Contains(input.WhLocName))
            .WhereIF(!string.IsNullOrEmpty(input.Name), (t1, t2, t3, t4, t5) => t1.Name.Contains(input.Name))

            .Select((t1, t2, t3, t4, t5) => new
            {
                t1.Number,
                TankNumber = t4.Number,
                TankName = t4.Name,
                WhLocName = t5.Name,
                t1.Name
            });

        // 获取数据设置点位编码
        var dataSettings = await query.ToListAsync();
        // These point numbers limit the event query to the points that passed the filters above.
        var numbers = dataSettings.Select(r => r.Number).ToList();

        // 获取报警记录
        var alarmRecords = await Rep.AsQueryable()
            .Where(r => r.CreateTime >= input.CreateTimeBegin
                        && r.CreateTime <= input.CreateTimeEnd
                        && numbers.Contains(r.Number))
            .ToListAsync();

        // Takes one row per point and event type, holding that pair's latest CreateTime. Rows are
        // sorted by event type descending, then by newest time. A point with both triggers and
        // cancels appears twice, and its first row decides its rank.
        var orderedData = alarmRecords
            .GroupBy(r => new { r.Number, r.OpcDataEventType })
            .Select(r => new
            {
                r.Key.Number,
                r.Key.OpcDataEventType,
                MaxTime = r.Max(g => g.CreateTime)
            })
            .OrderByDescending(r => r.OpcDataEventType)
            .ThenByDescending(r => r.MaxTime)
            .ToList();

        // GroupBy keeps the order in which each number first appears, so each point's index is its
        // best rank from the ordering above. For example, rows for A, B, A give A 0 and B 1.
        var numberOrderMap = orderedData
            .GroupBy(item => item.Number)
            .Select((group, index) => new { Number = group.Key, Index = index })
            .ToDictionary(x => x.Number, x => x.Index);

        // 应用分页
        var pagedData = dataSettings
            .OrderBy(r => numberOrderMap.TryGetValue(r.Number, out var order) ? order : int.MaxValue)
            .ToPagedList(input.Page, input.PageSize);

        // 计算每个点位的最早未处理报警时间、处理时间和报警时长
        var result = new List<OpcAlarmReportOutput>();
        // Alarm details are computed only for the current page. The full event list is passed in,
        // and each point's events are filtered out of it by number.
        foreach (var item in pagedData.Items)
        {
            // earliestAlarmTime holds the ChangeTime of the point's most recent trigger, which is
            // shown as the start. processAlarmTime is the cancel after it, or null while the alarm
            // is still active.
            var alarmInfo = this.CalculateAlarmInfo(item.Number, alarmRecords);
            result.Add(new OpcAlarmReportOutput()
            {
                Number = item.Number,
                WhLocName = item.WhLocName,
                TankNumber = item.TankNumber,
                TankName = item.TankName,
                Name = item.Name,
                CreateTimeBegin = alarmInfo.earliestAlarmTime,
                CreateTimeEnd = alarmInfo.processAlarmTime,
                AlarmDuration = alarmInfo.duration.HasValue ? FormatTimeSpan(alarmInfo.duration.Value) : "",
                TotalAlarmCount = alarmInfo.alarmCount,
                HandleStatus = alarmInfo.alarmStatus == 1 ? OpcDataHandleStatus.未处理 : OpcDataHandleStatus.已处理,
                Handler = null,
                HandleTime = null
            });
        }

        // Total comes from the in-memory paging, so it counts every matching point, including
        // points with no events in the window.
        return new SqlSugarPagedList<OpcAlarmReportOutput>()
        {
            Items = result,
            Total = pagedData.Total,
            Page = pagedData.Page,
            PageSize = pagedData.PageSize
        };
    }

    /// <summary>
    /// 根据编号获取报警信息
    /// </summary>
    /// <param name="number">点位编号</param>
    /// <param name="changeEvents">数据变动事件集合</param>
    /// <returns></returns>
    private (DateTime? earliestAlarmTime, DateTime? processAlarmTime, TimeSpan? duration, int alarmCount, int alarmStatus) CalculateAlarmInfo(string number, List<OpcChangeEvent> changeEvents)
    {
        // With no events at all, the result has count 0 and status 0, which the caller shows as
        // handled.
        if (changeEvents == null || !changeEvents.Any())
            return (null, null, null, 0, 0);
        var alarmCount = 0;
        DateTime? earliestAlarmTime = null;
        DateTime? processAlarmTime = null;
        TimeSpan? duration = null;

        // Events are sorted by CreateTime, while the times recorded below come from ChangeTime.
        var alarmEvents = changeEvents
            .Where(r => r.Number == number)
            .OrderBy(r => r.CreateTime)
            .ToList();

        // Each trigger adds to the count, restarts the start time and clears the cancel time. Each
        // cancel sets the cancel time, and also the duration when a trigger came before it. For
        // example, trigger 10:00, cancel 10:05, trigger 10:20 gives count 2, start 10:20, no
        // cancel time, and a 5-minute duration that is replaced below.
        foreach (var alarmEvent in alarmEvents)
        {
            if (alarmEvent.OpcDataEventType == OpcDataEventType.触发)
            {
                alarmCount++;
                earliestAlarmTime = alarmEvent.ChangeTime;
                processAlarmTime = null;
            }
            else if (alarmEvent.OpcDataEventType == OpcDataEventType.取消)
            {
                processAlarmTime = alarmEvent.ChangeTime;
                if (earliestAlarmTime.HasValue)
                {
                    duration = processAlarmTime.Value - earliestAlarmTime.Value;
                }
            }
        }

        var lastEvent = alarmEvents.LastOrDefault();
        // When the last event is a trigger with no later cancel, the duration runs from that
        // trigger up to the current local time.
        if (lastEvent != null && lastEvent.OpcDataEventType == OpcDataEventType.触发 && !processAlarmTime.HasValue && earliestAlarmTime.HasValue)
        {
            duration = DateTime.Now - earliestAlarmTime.Value;
        }

        // 设置最终状态
        var finalStatus = 0;
        // Status 1 (unhandled) is set only when the last event is a trigger. Otherwise it stays 0.
        if (lastEvent != null)
        {
            if (lastEvent.OpcDataEventType == OpcDataEventType.触发)
            {
                finalStatus = 1; // 最后一个事件是触发，状态为1（未处理）
            }
            else if (lastEvent.OpcDataEventType == OpcDataEventType.取消)
            {
                finalStatus = 0; // 最后一个事件是取消，状态为0（已处理）
            }
        }

        return (earliestAlarmTime, processAlarmTime, duration, alarmCount, finalStatus);
    }

    /// <summary>
    ///  将时间差转换为文本类型
    /// </summary>
    /// <param name="ts"></param>
    /// <returns></returns>
    public static string FormatTimeSpan(TimeSpan ts)
    {
        // Only the components of the span are used, so milliseconds are dropped. Days is not
        // capped, so 40 days gives "40日".
        int days = ts.Days;
        int hours = ts.Hours;
        int minutes = ts.Minutes;
        int seconds = ts.Seconds;

        var parts = new List<string>();
        // Zero parts are left out. For example, 1 day 0 hours 0 minutes 5 seconds gives "1日5秒",
        // and 3 minutes gives "3分". A span under one second gives "0秒".
        if (days > 0) parts.Add($"{days}日");
        if (hours > 0) parts.Add($"{hours}时");
        //如果秒数等于0，只显示分，否则显示分秒
        if (seconds == 0)
        {
            if (minutes > 0) parts.Add($"{minutes}分");
        }
        else
        {
            if (minutes > 0) parts.Add($"{minutes}分");
            parts.Add($"{seconds}秒");
        }  
        return parts.Count > 0 ? string.Join("", parts) : "0秒";
    }

    /// <summary>
    /// Splits the gap into calendar years, months and days, plus a clock remainder under one day.
    /// Month lengths are taken from the real calendar.
    /// </summary>
    public static string FormatDateDifferenceFast(DateTime start, DateTime end)
    {
        if (start > end)
            throw new ArgumentException("开始日期不能晚于结束日期");

        // 快速计算整数年月日差异
        var dateEnd = end.TimeOfDay < start.TimeOfDay ? end.AddDays(-1) : end;
        int monthDiff = (dateEnd.Year - start.Year) * 12 + dateEnd.Month - start.Month;
        int dayDiff = dateEnd.Day - start.Day;

        // Borrows a month when the day of month went negative, using the length of the month
        // before dateEnd. For example, start Jan 31 10:00 and end Mar 1 09:00 in a non-leap year
        // give dateEnd Feb 28 and dayDiff -3. That becomes 0 months and 28 days.
        if (dayDiff < 0)
        {
            monthDiff--;
            var prevMonth = dateEnd.AddMonths(-1);
            dayDiff += DateTime.DaysInMonth(prevMonth.Year, prevMonth.Month);
        }

        int years = monthDiff / 12;
        int months = monthDiff % 12;

        // 计算剩余时间
        var totalDifference = end - start;
        int hourDiff = totalDifference.Hours;
        int minuteDiff = totalDifference.Minutes;
        int secondDiff = totalDifference.Seconds;

        // 使用最后日期的时间部分进行计算
        var timeCalculation = new DateTime(start.Year, start.Month, start.Day,
            start.Hour, start.Minute, start.Second);
        // Adds the counted years, months and days to start's date. In the example, Jan 31 plus 28
        // days gives Feb 28.
        var endDate = start.Date.AddYears(years).AddMonths(months).AddDays(dayDiff);
        // End's clock time is placed on that date, and the day dropped at dateEnd is added back.
        // The difference from start is then under one day. In the example this is Mar 1 09:00
        // minus Jan 31 10:00, which is 28 days 23 hours, so hourDiff is 23.
        var endTimeCalculation = new DateTime(endDate.Year, endDate.Month,
            endDate.Day, end.Hour, end.Minute, end.Second).AddDays((end.Date - dateEnd.Date).Days);

        var timeDifference = endTimeCalculation - timeCalculation;
        hourDiff = timeDifference.Hours;
        minuteDiff = timeDifference.Minutes;
        secondDiff = timeDifference.Seconds;

        // 构建结果字符串
        var parts = new List<string>();
        // The same zero-omitting and seconds rules as FormatTimeSpan apply here. The example gives
        // "28日23时".
        if (years > 0) parts.Add($"{years}年");
        if (months > 0) parts.Add($"{months}月");
        if (dayDiff > 0) parts.Add($"{dayDiff}日");
        if (hourDiff > 0) parts.Add($"{hourDiff}时");

        //如果秒数等于0，只显示分，否则显示分秒
        if (secondDiff == 0)
        {
            if (minuteDiff > 0) parts.Add($"{minuteDiff}分");
        }
        else
        {
            if (minuteDiff > 0) parts.Add($"{minuteDiff}分");
            parts.Add($"{secondDiff}秒");
        }

        return parts.Count > 0 ? string.Join("", parts) : "0秒";
    }

}
