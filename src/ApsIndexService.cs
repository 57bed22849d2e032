/*
 * Serves a production-scheduling screen over HTTP. It pages scheduling rows and fills in each
 * row's material-kit status, scheduled begin and end dates and delivery-risk status. It reads and
 * upserts a single settings row, which paging and Gantt building both reuse. It builds Gantt data:
 * one resource per line and order pair, one event per dated entry, plus a holiday list. It handles
 * a dragged entry in two steps: BeforeEventDrop only gathers warnings for the user to confirm, and
 * EventDrop checks again and then rewrites the entry and the same order's later entries.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;

namespace Lanvirex.Application;

/// <summary>
/// 排程
/// </summary>
[ApiDescriptionSettings("生产排程", Name = "ApsIndexService", Order = 100)]
public partial class ApsIndexService : IDynamicApiController, ITransient
{
    /// <summary>
    /// 仓储
    /// </summary>
    protected SqlSugarRepository<ApsMi> Rep { get; }

    /// <summary>
    /// 服务提供者
    /// </summary>
    protected IServiceProvider ServiceProvider { get; }

    /// <summary>
    /// 加天数（在交期前）
    /// </summary>
    private int OverDays { get; set; } = 10;

    /// <summary>
    /// 颜色
    /// </summary>
    private string TempColor { get; set; } = "#00AA00";

    /// <summary>
    /// 超出交期的颜色
    /// </summary>
    private string TempOverColor { get; set; } = "#AA0000";

    /// <summary>
    /// 构造
    /// </summary>
    public ApsIndexService(IServiceProvider serviceProvider,
        SqlSugarRepository<ApsMi> rep)
    {
        ServiceProvider = serviceProvider;
        Rep = rep;
    }

    /// <summary>
    /// 分页查询排程
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("pageApsIndex")]
    public async Task<SqlSugarPagedList<ApsIndexOutput>> PageAsync(ApsIndexPageInput input)
    {
        // An ApsStatus other than UnScheduled or Scheduled matches neither WhereIF, so rows are
        // returned whatever their IsApsGenerated value.
        var output = await Rep.GetPageAsync<ApsMiQueryView, ApsIndexOutput>(input.PageObject(), Db => Db
            .WhereIF(input.ApsStatus == ApsStatus.UnScheduled, (bo, kit) => bo.IsApsGenerated == false)
            .WhereIF(input.ApsStatus == ApsStatus.Scheduled, (bo, kit) => bo.IsApsGenerated == true)
        );

        // ToList makes a new list but holds the same row objects, so the values HandleRiskStatus
        // sets on them appear in the returned page.
        await HandleRiskStatus(output.Items.ToList());
        return output;
    }

    /// <summary>
    /// 处理风险状态和日期
    /// </summary>
    /// <returns></returns>
    private async Task HandleRiskStatus(IList<ApsIndexOutput> items)
    {
        // Settings, entries and kit rows are each fetched once for the whole page and matched to
        // rows in memory, so a page costs a fixed number of queries.
        var apsSetting = await GetApsSetting();
        var apsMiIds = items.Where(r => r.ApsMiId is not null).Select(r => r.ApsMiId).ToList();
        // Pulls every dated entry for all scheduled rows on the page; rows without ApsMiId
        // contribute no id and keep their dates unset.
        var apsMiEntries = await Rep.Change<ApsMiEntry>().AsQueryable().Where(r => apsMiIds.Contains(r.ApsMiId)).ToListAsync();
        var moBills = items.Select(r => r.MiBillNo).ToList(); //MO单号集合
        //领料齐套情况
        var completes = await Rep.Change<PrdMaterialKit>().AsQueryable()
            .Where(r => moBills.Contains(r.MiBillNo))
            .Select(r => new ApsInventoryRiskCompleteInfo
            {
                IsComplete = r.IsComplete,
                MiBillNo = r.MiBillNo
            })
            .ToListAsync();
        // Kit status is set first for every row; dates and delivery status only when the row has
        // at least one dated entry.
        foreach (var item in items)
        {
            await GetPageApsInventoryRiskStatus(item, apsSetting, completes);

            if (item.ApsMiId is not null)
            {
                var list = apsMiEntries.Where(r => r.ApsMiId == item.ApsMiId).ToList();
                if (list.Count > 0)
                {
                    // The scheduled span runs from the earliest to the latest entry date; e.g.
                    // entries on three days give the first and last of them.
                    DateTime beginDate = list.Min(r => r.Date);
                    DateTime endDate = list.Max(r => r.Date);

                    item.BeginDate = beginDate;
                    item.EndDate = endDate;

                    // Without a delivery time the delivery status is left as it was; it is
                    // compared against the last scheduled date, not the first.
                    if (item.DeliveryTime is not null)
                    {
                        if (item.EndDate is not null)
                        {
                            item.ApsDeliveryStatus = GetApsDeliveryStatus(item.EndDate.Value, item.DeliveryTime.Value, apsSetting);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 排程 -  设置领料风险状态
    /// </summary>
    /// <param name="output"></param>
    /// <param name="apsSetting"></param>
    /// <returns></returns>
    private Task GetPageApsInventoryRiskStatus(ApsIndexOutput output, ApsSetting apsSetting, List<ApsInventoryRiskCompleteInfo> completes)
    {
        // Rows not yet turned into a schedule get no kit status at all.
        if (output.ApsMiId is null) return Task.CompletedTask;

        var list = completes.Where(r => r.MiBillNo == output.MiBillNo).ToList();

        // Kit rows are matched by order number; e.g. no rows or all incomplete gives UnPrepared,
        // all complete gives Prepared, a mix of complete and incomplete gives PartiallyPrepared.
        if (list.Count <= 0) output.ApsInventoryRiskStatus = ApsInventoryRiskStatus.UnPrepared;  //未备料
        else if (list.All(r => r.IsComplete)) output.ApsInventoryRiskStatus = ApsInventoryRiskStatus.Prepared;  //已备料
        else if (list.All(r => r.IsComplete == false)) output.ApsInventoryRiskStatus = ApsInventoryRiskStatus.UnPrepared;  //未备料
        else output.ApsInventoryRiskStatus = ApsInventoryRiskStatus.PartiallyPrepared;  //部分备料

        return Task.CompletedTask;
    }

    /// <summary>
    /// 排程-获取交期风险
    /// </summary>
    /// <param name="endTime"></param>
    /// <param name="deliveryTime"></param>
    /// <param name="apsSetting"></param>
    /// <returns></returns>
    private ApsDeliveryStatus GetApsDeliveryStatus(DateTime endTime, DateTime deliveryTime, ApsSetting apsSetting)
    {
        // TimeSpan.Days truncates toward zero, so a delivery half a day before the end still
        // counts as 0 days. With EarlyRiskDays = 3: -5 gives SeriouslyDelayed, -2 gives Delayed, 0
        // to 3 gives Early, and 10 gives Normal.
        var timeSpan = deliveryTime - endTime;
        if (timeSpan.Days < -apsSetting.EarlyRiskDays) return ApsDeliveryStatus.SeriouslyDelayed;  //延迟超出预警天数

        if (timeSpan.Days < 0) return ApsDeliveryStatus.Delayed;  //延迟

        if (timeSpan.Days <= apsSetting.EarlyRiskDays) return ApsDeliveryStatus.Early;    //提前

        return ApsDeliveryStatus.Normal;    //正常交付
    }


    /// <summary>
    /// 获取排程设置
    /// </summary>
    [HttpPost("getApsSetting")]
    public async Task<ApsSetting> GetApsSetting()
    {
        // Only the first settings row is used; when none exists a fresh default object is returned
        // instead of null.
        return await Rep.Change<ApsSetting>().AsQueryable().FirstAsync() ?? new ApsSetting();
    }

    /// <summary>
    /// 保存排程设置
    /// </summary>
    [HttpPost("saveApsSetting")]
    public async Task SaveApsSetting(ApsSetting apsSetting)
    {
        // The settings table holds one row. Its existing Id is kept so the update overwrites that
        // row, and every other field is taken from the input.
        var item = await Rep.Change<ApsSetting>().AsQueryable().FirstAsync();
        if (item == null)
        {
            item = apsSetting.Adapt<ApsSetting>();
            await Rep.Change<ApsSetting>().InsertAsync(item);
        }
        else
        {
            var id = item.Id;
            item = apsSetting.Adapt<ApsSetting>();
            item.Id = id;
            await Rep.Change<ApsSetting>().UpdateAsync(item);
        }
    }

    /// <summary>
    /// 分页生产下达单
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("miBillLookupQuery")]
    public async Task<SqlSugarPagedList<ApsMiBillLookupQueryOutput>> MiBillLookupQuery(ApsMiBillLookupQueryInput input)
    {
        // Plain paging over the release-order lookup view, with no extra filter.
        var result = await Rep.GetPageAsync<PrdMiBillLookupQueryView, ApsMiBillLookupQueryOutput>(input.PageObject());
        return result;
    }

    /// <summary>
    /// 获取甘特图数据-今天
    /// </summary>
    /// <returns></returns>
    [HttpPost("getGantt")]
    public async Task<ApsGanttOutput> GetGantt()
    {
        // An empty schedule is reported as an error rather than as an empty chart.
        var output = await GetSysGantt();
        if (output == null || output.Events == null || output.Events.Count == 0)
        {
            throw Oops.Bah("没有排程数据");
        }
        return output;
    }

    /// <summary>
    /// 获取排程甘特图
    /// </summary>
    /// <param name="inputDate"></param>
    /// <returns></returns>
    private async Task<ApsGanttOutput> GetSysGantt(DateTime? inputDate = null)
    {
        // The default is today's date without time; a supplied date is used as given, time part
        // included.
        var nowDate = DateTime.Now.Date;
        if (inputDate.HasValue)
        {
            nowDate = inputDate.Value;
        }

        // Loads every entry dated on or after the start date, with its order, material and line
        // navigations, since resources and events read through them.
        var apsMiEntries =
            await Rep.Change<ApsMiEntry>().AsQueryable()
                .IncludeNavCol()
                .Includes(r => r.ApsMi).Includes(r => r.ApsMi.Mi)
                .Includes(r => r.ApsMi.Material)
                .Where(t1 => t1.Date >= nowDate)
                .ToListAsync();

        // An empty chart with zero duration is returned early; the code below assumes at least one
        // entry for Max.
        if (apsMiEntries.Count == 0)
        {
            return new ApsGanttOutput
            {
                Resources = [],
                Events = [],
                BeginDate = default,
                EndDate = default,
                Duration = 0,
                Holidays = null
            };
        }

        // The chart ends at the latest entry date.
        var endDate = apsMiEntries.Max(r => r.Date);

        // One resource per line and order pair. Its Id "LineId|MiId" is the same string each event
        // uses as ResourceId, which ties events to rows.
        var apsGanttResources = apsMiEntries
            .GroupBy(r => new { Id = $"{r.LineId}|{r.ApsMi.MiId}", r.LineId, LineNumber = r.Line.Number, LineName = r.Line.Name, r.ApsMi.MaterialId, MaterialNumber = r.ApsMi.Material.Number, MaterialName = r.ApsMi.Material.Name, r.ApsMi.MiId, MiBillNo = r.ApsMi.Mi.BillNo, r.ApsMi.Mi.Qty, r.ApsMi.Mi.DeliveryTime, r.ApsMi.Mi.FollowLineBillNo, r.ApsMi.Mi.MaterialGroupPriority })
            .Select(r => new { r.Key.Id, r.Key.LineId, r.Key.LineNumber, r.Key.LineName, r.Key.MaterialId, r.Key.MaterialNumber, r.Key.MaterialName, r.Key.MiId, r.Key.MiBillNo, r.Key.Qty, r.Key.DeliveryTime, r.Key.FollowLineBillNo, r.Key.MaterialGroupPriority })
            .OrderBy(r => r.LineNumber)
            .ToList();
        var resources = new List<ApsGanttResource>();
        foreach (var r in apsGanttResources)
        {
            resources.Add(new ApsGanttResource
            {
                Id = r.Id,
                LineId = r.LineId,
                LineNumber = r.LineNumber,
                LineName = r.LineName,
                MaterialId = r.MaterialId,
                MaterialNumber = r.MaterialNumber,
                MaterialName = r.MaterialName,
                Qty = r.Qty,
                MiId = r.MiId,
                MiBillNo = r.MiBillNo,
                DeliveryTime = r.DeliveryTime?.ToString("yyyy-MM-dd"),
                FollowLineBillNo = r.FollowLineBillNo,
                MaterialGroupPriority = r.MaterialGroupPriority
            });
        }

        //获取汇报的分组事件线
        var setting = await GetApsSetting();
        // Settings are read once before the loop, so IsNoMove uses one IsMoveToDay value for all
        // events.
        var events = new List<ApsGanttEvent>();
        foreach (var r in apsMiEntries)
        {
            // Each entry spans its whole day: an entry at midnight ends at 23:59:59 of that day.
            // Title formats Qty with up to four decimals, e.g. 12.50 shows as "12.5". When
            // IsMoveToDay is off, only entries dated exactly on the start date are locked.
            events.Add(new ApsGanttEvent
            {
                Id = r.Id,
                ResourceId = $"{r.LineId}|{r.ApsMi.MiId}",
                LineId = r.LineId,
                Title = r.Qty.ToString("0.####"),  //显示汇报数量
                Start = r.Date,
                End = r.Date.AddDays(1).AddSeconds(-1),
                Qty = r.Qty,
                MiBillNo = r.ApsMi.MiBillNo,
                ToTalUseMinutes = r.Qty * r.WorkingMinutes,
                WorkingMinutes = r.WorkingMinutes,
                IsNoMove = (setting.IsMoveToDay) ? false : (r.Date == nowDate),
                FinishQty = r.FinishQty,
                FollowLineBillNo = r.ApsMi.Mi.FollowLineBillNo,
                MaterialGroupPriority = r.ApsMi.Mi.MaterialGroupPriority,
                JobSwitchTime = r.JobSwitchTime
            });
        }

        //按产线 -> MO + Material 分组，计算每组最早日期，用于排序
        var ers = events
            .GroupBy(r => new { r.ResourceId, r.LineId })
            .Select(r => new { r.Key.ResourceId, r.Key.LineId, Start = r.Min(x => x.Start) })
            .OrderBy(r => r.LineId)
            .ThenBy(r => r.Start)
            .ToList();

        // Resources take the position of their group in the event ordering, LineId first and then
        // earliest start. This replaces the LineNumber order applied above. Every resource has a
        // matching group because both come from the same entries.
        List<ApsGanttResource> orderedResources =
            resources
            .OrderBy(r => ers.FindIndex(e => e.ResourceId == r.Id))
            .ToList();  //排序，以事件为准

        //增加天数
        var addDays = (endDate - nowDate).TotalDays;
        // The cast drops any fractional day, which appears only when a supplied start date carries
        // a time part.
        var holidays = await SetAddDate(new ApsGanttSetAddDateInput
        {
            StartDate = nowDate,
            Days = (int)(addDays)
        });

        //计算今天到nowDate多少天，是否上班，如果不在holidays，那就给holidays 增加
        var timeDays = (DateTime.Now.Date - nowDate).TotalDays;
        // timeDays is positive only when the start date lies in the past. Each day from the start
        // date up to yesterday is then added as a holiday unless already listed; e.g. a start
        // three days back adds three dates. With the default start the loop does not run.
        for (int i = 0; i < timeDays; i++)
        {
            var nDate = nowDate.AddDays(i).ToString("yyyy-MM-dd");
            if (!holidays.Contains(nDate))
            {
                holidays.Add(nDate);
            }
        }

        // Duration is the whole number of days from start to last entry date.
        return new ApsGanttOutput
        {
            Resources = orderedResources,
            Events = events,
            BeginDate = nowDate,
            EndDate = endDate,
            Duration = (int)(endDate - nowDate).TotalDays,
            Holidays = holidays
        };
    }

    /// <summary>
    /// 甘特图拖拽前
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("beforeEventDrop")]
    public async Task<ApsGanttBeforeEventDropOutput> BeforeEventDrop(ApsGanttEventDropInput input)
    {
        // Success stays true unless a warning is found; warnings never block, they only ask the
        // user to confirm.
        var output = new ApsGanttBeforeEventDropOutput
        {
            Success = true
        };

        //获取原始汇报单
        var oldApsMiEntry = await Rep.Change<ApsMiEntry>().AsQueryable()
            .IncludeNavCol()
            .Includes(r => r.ApsMi).Includes(r => r.ApsMi.Mi)
            .FirstAsync(r => r.Id == input.ApsMiEntryId);

        // The entry id comes from the chart, so a missing row means the chart is stale.
        if (oldApsMiEntry == null)
        {
            throw Oops.Bah($"甘特图加载有误,请刷新后再手工排程");
        }
        //原始生产下达单与拖拽单不一致
        if (oldApsMiEntry.ApsMi.MiId != input.MiId)
        {
            throw Oops.Bah($"只能排到相同制令单下");
        }

        // All checks run and each failure adds a message, so the user sees every issue at once.
        var errors = new List<string>();

        //检测下原始状态是否发生变化,已有报工数量的不能排
        if (oldApsMiEntry.FinishQty > 0)
        {
            // Entries that already have reported quantity are flagged but not refused.
            errors.Add($"拖拽的日期已有汇报数量");
        }

        //检测是否是假期，得去掉
        bool isExists = await Rep.Change<ApsWorkTime>().AsQueryable()
            .Where(r => r.CurDate == input.NewDate)
            .AnyAsync();

        // A day counts as a holiday when no work-time row exists for exactly that date, so a time
        // part in NewDate would also fail the match.
        if (isExists == false)
        {
            errors.Add($"拖拽的日期[{input.NewDate:yyyy-MM-dd}]为假期");
        }

        //检测是否超预计完工期
        if (oldApsMiEntry.ApsMi.Mi.DeliveryTime < input.NewDate)
        {
            // A null delivery time makes the comparison false, so no warning is added. Message is
            // overwritten below whenever any warning exists.
            errors.Add(output.Message += $"拖拽的日期[{input.NewDate:yyyy-MM-dd}]超出制令单计划完工时间");
        }

        if (errors.Count <= 0)  //没有错误直接去更新即可
        {
            return output;
        }
        output.Success = false;
        // Warnings are joined with a Chinese comma and end with a confirmation question for the
        // front end.
        output.Message = string.Join("，", errors) + "，是否确认？";

        return output;
    }

    /// <summary>
    /// 甘特图拖拽至某空白格
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("eventDrop")]
    [UnitOfWork]
    public async Task<ApsGanttResourceEvent> EventDrop(ApsGanttEventDropInput input)
    {
        // The old resource id is built from the request, not from the stored entry. All checks
        // below run before any write, so a thrown error leaves the data untouched.
        var oldResourceId = $"{input.LineId}|{input.MiId}";

        //获取原始汇报单
        var oldApsMiEntry =
            await Rep.Change<ApsMiEntry>().AsQueryable()
                .IncludeNavCol()
                .Includes(r=>r.ApsMi)
                .Includes(r => r.ApsMi.Mi)
                .FirstAsync(r => r.Id == input.ApsMiEntryId);

        var output = new ApsGanttResourceEvent
        {
            OldResource = oldResourceId,
            NewResource = input.ResourceId
        };

        //================检测==================
        if (oldApsMiEntry == null)
        {
            throw Oops.Bah("数据异常，请刷新后再重新手工排程");
        }

        // Moves stay on the entry's own line; only the date changes.
        if (input.LineId != oldApsMiEntry.LineId)
        {
            throw Oops.Bah($"数据不一致，请刷新后再重新手工排程");
        }

        //如果新事件跟旧事件 不一样，那就退出执行
        if (oldApsMiEntry.ApsMi.MiId != input.MiId)
        {
            throw Oops.Bah($"只能排到相同制令单下");
        }

        //如果在某产线排该制令单的时候，时间已有记录，那就退出执行
        bool isExists = await Rep.Change<ApsMiEntry>().AsQueryable().Where(r => r.Date == input.NewDate && r.LineId == oldApsMiEntry.LineId).AnyAsync();
        if (isExists)
        {
            throw Oops.Bah("甘特图加载有误，请刷新后再手工排程");
        }

        //计算是否需要顺延
        var apsMiEntries =
            await Rep.Change<ApsMiEntry>().AsQueryable()
                .IncludeNavCol()
                .Includes(r => r.ApsMi).Includes(r => r.ApsMi.Mi)
                .Where(r => r.ApsMiId == oldApsMiEntry.ApsMiId && r.Date > input.NewDate)
                .OrderBy(r => r.Date)
                .ToListAsync();

        //获取制令单日需求数量  默认会产生一个需求数量，后面需要处理需求数量
        var op = new ApsMiToApsMiEntryInput
        {
            ApsMiId = oldApsMiEntry.ApsMiId,
            LineId = oldApsMiEntry.LineId,
            MinutesCountType = ApsMinutesCountType.CycleTime,
            OveridedDate = input.NewDate,
            IsProgressiveRun = true
        };

        // Runs before the requirement and later-entry deletes, and before firstQty is read from
        // the loaded entry.
        await ServiceProvider.GetRequiredService<ApsService>().ApsMiToApsMiEntry(op, false);  //执行遗留的拆分

        //最早的需求数量
        var firstQty = oldApsMiEntry.ApsMiEntryRequires.First().Qty;

        //删除以前做过的汇报需求，重新计算
        await Rep.Change<ApsMiEntryRequire>().DeleteAsync(r => r.ApsMiEntryId == oldApsMiEntry.Id);
        //删除原来遗留的拆分
        await Rep.Change<ApsMiEntry>().DeleteAsync(r => r.Date > input.NewDate && r.ApsMiId == oldApsMiEntry.ApsMiId);

        //创建一个甘特图事件
        oldApsMiEntry.LineId = input.LineId;
        // The moved entry keeps its Id and now carries the new date; its line is unchanged because
        // it was checked equal above.
        oldApsMiEntry.Date = input.NewDate;
        await CreateNewAssMiEntryRequire(oldApsMiEntry, firstQty);  //手动排程时需要  
        // Because the line did not change, this id equals oldResourceId.
        var oldResourceIdTemp = $"{oldApsMiEntry.LineId}|{oldApsMiEntry.ApsMi.MiId}";
        var ganttResourceEvent = CreateGanttResourceEvent(oldApsMiEntry.Adapt<ApsMiEntryData>(), oldResourceIdTemp);

        // The front end uses these events to redraw the moved entry and the rebuilt ones.
        output.GanttResourceEvents.Add(ganttResourceEvent);  //用于返回的时候，通知前端

        //全部重新计算 
        if (apsMiEntries.Count > 0)  //手动排程的时候
        {
            // Each captured later entry is rebuilt in date order. Only those whose line still
            // matches the original resource are sent back, so entries ending on another line are
            // not reported here.
            foreach (var apsMiEntry in apsMiEntries)
            {
                //创建一个新汇报单+需求
                var item = await CreateNewAssMiEntryRequire(apsMiEntry);
                var newResourceId = $"{item.LineId}|{apsMiEntry.ApsMi.MiId}";
                if (oldResourceId == newResourceId)
                {
                    var ganttResourceEvent2 = CreateGanttResourceEvent(item.Adapt<ApsMiEntryData>(), oldResourceId);
                    output.GanttResourceEvents.Add(ganttResourceEvent2);
                }
            }
        }

        // OldResource and NewResource echo the request so the front end knows which rows to
        // refresh.
        return output;
    }
}
