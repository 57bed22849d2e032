/*
 * Serves the temporary (preview) production schedule to a Gantt chart and applies the user's edits
 * to it. Reading starts from today's temporary entries. Each entry becomes one whole-day event,
 * and events are grouped into rows, one per pair of line and production order. Both the row Id and
 * an event's ResourceId are written as "LineId|MiId", and the two must match for an event to land
 * on its row. The edit endpoints reject bad input with Oops.Bah. TempEventSplit hands the actual
 * move to GanttDrop. The edits and the full wipe run under UnitOfWork, so their reads and writes
 * commit together.
 */
using Mapster;
using Microsoft.AspNetCore.Mvc;
using NewLife.Net;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using Newtonsoft.Json.Linq;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

/// <summary>
/// 生产排程
/// </summary>
public partial class ApsIndexService
{
    [HttpPost("getTempGantt")]
    public async Task<ApsGanttOutput> GetTempGantt()
    {
        // Midnight today is both the lower bound for loaded entries and the chart's BeginDate, so
        // past entries never reach the chart.
        var nowDate = DateTime.Now.Date;
        double days;
        List<string> holidays;

        //临时排程数据
        var apsMiEntries = await Rep.Change<ApsTempMiEntry>().AsQueryable()
            .IncludeNavCol()
            .Includes((ApsTempMiEntry r) => r.ApsMi)
            .Includes((ApsTempMiEntry r) => r.ApsMi.Mi)
            .Includes((ApsTempMiEntry r) => r.ApsMi.Material)
            .Where(t1 => t1.Date >= nowDate)
            .ToListAsync();
        // Stopping here on an empty result also keeps the Max call below from running on an empty
        // sequence.
        if (apsMiEntries.Count == 0)
        {
            throw Oops.Bah("没有预排程数据");
        }
        // The latest entry date becomes the chart's EndDate and sets how many days the holiday
        // lookup covers.
        var endDate = apsMiEntries.Max(r => r.Date);

        //甘特图分组数据
        var resouceList = apsMiEntries
            .GroupBy(r => new { Id = $"{r.LineId}|{r.ApsMi.MiId}", r.LineId, LineNumber = r.Line.Number, LineName = r.Line.Name, r.ApsMi.MaterialId, MaterialNumber = r.ApsMi.Material.Number, MaterialName = r.ApsMi.Material.Name,
                r.ApsMi.MiId, MiBillNo = r.ApsMi.Mi.BillNo, r.ApsMi.Mi.Qty, r.ApsMi.Mi.DeliveryTime, r.ApsMi.Mi.FollowLineBillNo, r.ApsMi.Mi.MaterialGroupPriority  })
            .Select(r => new
            {
                r.Key.Id,
                r.Key.LineId,
                r.Key.LineNumber,
                r.Key.LineName,
                r.Key.MaterialId,
                r.Key.MaterialNumber,
                r.Key.MaterialName,
                r.Key.MiId,
                r.Key.MiBillNo,
                r.Key.Qty,
                r.Key.DeliveryTime,
                r.Key.FollowLineBillNo,
                r.Key.MaterialGroupPriority
            })
            .OrderBy(r => r.LineNumber)
            .ToList();

        //用来前端甘特图资源分组，资源排序
        var resources = new List<ApsGanttResource>();
        // Each grouped row becomes a resource whose Id has the same "LineId|MiId" format as the
        // events' ResourceId, so the chart can match them.
        foreach (var item in resouceList)
        {
            // DeliveryTime is sent as a date-only string, and a null delivery time stays null.
            resources.Add(new ApsGanttResource
            {
                Id = item.Id,
                LineId = item.LineId,
                LineNumber = item.LineNumber,
                LineName = item.LineName,
                MaterialId = item.MaterialId,
                MaterialNumber = item.MaterialNumber,
                MaterialName = item.MaterialName,
                Qty = item.Qty,
                MiId = item.MiId,
                MiBillNo = item.MiBillNo,
                DeliveryTime = item.DeliveryTime?.ToString("yyyy-MM-dd"),
                FollowLineBillNo = item.FollowLineBillNo,
                MaterialGroupPriority = item.MaterialGroupPriority
            });
        }

        //甘特图事件数据
        var setting = await GetApsSetting();
        var events = new List<ApsGanttEvent>();
        // One event per entry fills its whole day: Start is midnight and End is 23:59:59. Title
        // keeps up to four decimals, so 12.50 shows as "12.5". ToTalUseMinutes is Qty times
        // WorkingMinutes, so 20 pieces at 3 minutes gives 60. Today's events are marked not
        // movable unless the setting IsMoveToDay allows it.
        foreach (var item in apsMiEntries)
        {
            events.Add(new ApsGanttEvent()
            {
                Id = item.Id,
                ResourceId = $"{item.LineId}|{item.ApsMi.MiId}",
                LineId = item.LineId,
                Title = item.Qty.ToString("0.####"),
                Start = item.Date,
                End = item.Date.AddDays(1).AddSeconds(-1),
                Qty = item.Qty,
                MiBillNo = item.ApsMi.MiBillNo,
                ToTalUseMinutes = item.Qty * item.WorkingMinutes,
                WorkingMinutes = item.WorkingMinutes,
                IsTemp = true,
                Color = item.Color,
                IsNoMove = !setting.IsMoveToDay && item.Date == nowDate,
                FinishQty = item.FinishQty,
                FollowLineBillNo = item.ApsMi.Mi.FollowLineBillNo,
                MaterialGroupPriority = item.ApsMi.Mi.MaterialGroupPriority,
                JobSwitchTime = item.JobSwitchTime
            });
        }

        //甘特图行排序，按照先开始的生产线的顺序排列
        var ers = events
            .GroupBy(r => new { r.ResourceId, r.LineId })
            .Select(r => new { r.Key.ResourceId, r.Key.LineId, Start = r.Min(x => x.Start) })
            .OrderBy(r => r.LineId)
            .ThenBy(r => r.Start)
            .ToList();

        //按生产线编号，再按开始时间进行排序
        var orderedResources = resources
        .OrderBy(r => ers.FindIndex(e => e.ResourceId == r.Id))
        .ToList();

        //如果时间不连续，将在中间生成休息时间段，数据来自APS工作时间表
        days = (endDate - nowDate).TotalDays;
        // Both dates are midnight values, so the day count is whole. If the last entry is five
        // days after today, Days is 5.
        holidays = await SetAddDate(new ApsGanttSetAddDateInput { StartDate = nowDate, Days = (int)days });

        // The returned rows are sorted by each resource's position in ers, which orders by LineId
        // and then by the row's earliest event start. This replaces the earlier LineNumber order.
        // Every resource has at least one event, so each is found in ers.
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
    /// Checks a proposed drag without changing any data. Hard problems throw an error. Soft
    /// problems are collected and returned with Success false, so the front end can ask the user to
    /// confirm.
    /// </summary>
    [HttpPost("tempBeforeEventDrop")]
    public async Task<ApsGanttBeforeEventDropOutput> TempBeforeEventDrop(ApsGanttEventDropInput input)
    {
        ApsGanttBeforeEventDropOutput output = new ApsGanttBeforeEventDropOutput { Success = true };

        //获取旧的APS排程数据
        var oldApsMiEntry = await Rep.Change<ApsTempMiEntry>().AsQueryable()
            .IncludeNavCol()
            .Includes(r => r.ApsMi)
            .Includes(r => r.ApsMi.Mi)
            .FirstAsync(r => r.Id == input.ApsMiEntryId);
        // A missing entry stops the check with a message telling the user to refresh the chart.
        if (oldApsMiEntry == null)
        {
            throw Oops.Bah("甘特图加载有误,请刷新后再手工排程");
        }
        // An entry may only be dragged within rows of its own production order.
        if (oldApsMiEntry.ApsMi.MiId != input.MiId)
        {
            throw Oops.Bah("只能排到相同制令单下");
        }

        List<string> errors = new List<string>();
        // Quantity already reported against the entry only produces a warning.
        if (oldApsMiEntry.FinishQty > 0)
        {
            errors.Add("拖拽的日期已有汇报数量");
        }
        // A date counts as a working day only if ApsWorkTime has a row for it. With no row, the
        // target date is reported as a holiday.
        var day = await Rep.Change<ApsWorkTime>().AsQueryable()
          .Where(r =>r.CurDate == input.NewDate)
          .AnyAsync();
        if (!day)
        {
            errors.Add($"拖拽的日期[{input.NewDate:yyyy-MM-dd}]为假期");
        }
        // A null delivery time skips this check. Otherwise any target date later than the order's
        // delivery time is flagged.
        if (oldApsMiEntry.ApsMi.Mi.DeliveryTime != null && oldApsMiEntry.ApsMi.Mi.DeliveryTime < input.NewDate)
        {
            errors.Add(output.Message += $"拖拽的日期[{input.NewDate:yyyy-MM-dd}]超出制令单计划完工时间");
        }

        // Warnings are joined with a full-width comma and end with a confirmation question, for
        // example "A，B，是否确认？".
        if (errors.Count > 0)
        {
            output.Success = false;
            output.Message = string.Join("，", errors) + "，是否确认？";
        }
        return output;
    }

    /// <summary>
    /// Moves input.Qty of one entry to another date or line. A partial amount is split off into a
    /// new entry first. The whole amount moves the entry itself. In both cases the move is done by
    /// GanttDrop, whose result is returned.
    /// </summary>
    [HttpPost("tempEventSplit")]
    [UnitOfWork]
    public async Task<ApsGanttResourceEvent> TempEventSplit(ApsGanttEventDropInput input)
    {
        //获取旧的临时APS排程数据
        var oldApsMiEntry = await Rep.Change<ApsTempMiEntry>().AsQueryable()
            .IncludeNavCol()
            .Includes(r => r.ApsMi)
            .Includes(r => r.ApsMi.Mi)
            .FirstAsync(r => r.Id == input.ApsMiEntryId);
        if (oldApsMiEntry == null)
        {
            throw Oops.Bah("甘特图加载有误,请刷新后再手工排程");
        }
        // Only the same date on the same line is rejected. The same date on another line is
        // allowed.
        if (oldApsMiEntry.Date == input.NewDate && oldApsMiEntry.LineId == input.NewLineId)
        {
            throw Oops.Bah("不能拆分到同一日期");
        }
        if (oldApsMiEntry.ApsMi.MiId != input.MiId)
        {
            throw Oops.Bah("不能拆分不不同制令单");
        }
        if (input.Qty == 0)
        {
            throw Oops.Bah("拆分数量不能为0");
        }
        // Asking for exactly the entry's quantity is allowed and means the whole entry moves, with
        // no split.
        if (oldApsMiEntry.Qty < input.Qty)
        {
            throw Oops.Bah("拆分数量不能大于源数量");
        }
        //要拆分
        if (oldApsMiEntry.Qty != input.Qty)
        {
            // Adapt copies every field, including Id, so a fresh Id is assigned to keep the insert
            // from clashing with the source row. For example, splitting 30 from 100 gives a new
            // entry of 30 and leaves the old one at 70, with its TotalWorkingMinutes recalculated
            // as 70 times WorkingMinutes.
            var newApsMiEntry = oldApsMiEntry.Adapt<ApsTempMiEntry>();
            newApsMiEntry.Qty = input.Qty; // 分数数量
            newApsMiEntry.Id = YitIdHelper.NextId(); //修改ID主键
                                                     //修改老数量
            oldApsMiEntry.Qty -= input.Qty;
            //重新计算总时间
            oldApsMiEntry.TotalWorkingMinutes = oldApsMiEntry.Qty * oldApsMiEntry.WorkingMinutes;
            // The copy is stored before GanttDrop is called with its Id, and it runs in the same
            // unit of work as the update to the source entry.
            await Rep.Change<ApsTempMiEntry>().InsertAsync(newApsMiEntry);
            await Rep.Change<ApsTempMiEntry>().UpdateAsync(oldApsMiEntry);
            return await GanttDrop(new ApsGanttEventDropInput
            {
                ApsMiEntryId = newApsMiEntry.Id,
                NewLineId = input.NewLineId,
                NewDate = input.NewDate,
                Qty = input.Qty,
                MiId = input.MiId
            });
        }

        // With no split, the original entry's own Id is passed on, so the whole event moves.
        return await GanttDrop(new ApsGanttEventDropInput
        {
            ApsMiEntryId = input.ApsMiEntryId,
            NewLineId = input.NewLineId,
            NewDate = input.NewDate,
            Qty = input.Qty,
            MiId = input.MiId
        });
    }


    /// <summary>
    /// Removes input.Qty from an entry. A partial removal updates the entry in place and returns
    /// its refreshed row and event. Removing the full quantity deletes the entry and returns null.
    /// </summary>
    [UnitOfWork]
    [HttpPost("tempEventDelQty")]
    public async Task<ApsGanttResourceEvent?> TempEventDelQty(ApsGanttEventDropInput input)
    {
        //获取旧的临时APS排程数据
        var oldApsMiEntry = await Rep.Change<ApsTempMiEntry>().AsQueryable()
            .IncludeNavCol()
            .Includes(r => r.ApsMi)
            .Includes(r => r.ApsMi.Material)
            .Includes(r => r.ApsMi.Mi)
            .FirstAsync(r => r.Id == input.ApsMiEntryId);

        if (oldApsMiEntry == null)
        {
            throw Oops.Bah("甘特图加载有误,请刷新后再手工排程");
        }
        if (input.Qty == 0)
        {
            throw Oops.Bah("删除数量不能为0");
        }
        if (oldApsMiEntry.Qty < input.Qty)
        {
            throw Oops.Bah("删除数量不能大于源数量");
        }
        // The date and line stay as they are, so 50 minus 20 leaves 30 on the same day. The
        // returned resource and event Ids are built from input.NewLineId and input.MiId, not from
        // the stored entry.
        if (oldApsMiEntry.Qty != input.Qty)
        {
            //修改老数量
            oldApsMiEntry.Qty -= input.Qty;
            //重新计算总时间
            oldApsMiEntry.TotalWorkingMinutes = oldApsMiEntry.Qty * oldApsMiEntry.WorkingMinutes;
            await Rep.Change<ApsTempMiEntry>().UpdateAsync(oldApsMiEntry);

            //无需修改工作线日期

            return new ApsGanttResourceEvent
            {
                Resource = new ApsGanttResource
                {
                    Id = $"{input.NewLineId}|{oldApsMiEntry.ApsMi.MiId}",
                    LineId = input.NewLineId,
                    LineNumber = oldApsMiEntry.Line.Number,
                    LineName = oldApsMiEntry.Line.Name,
                    MiBillNo = oldApsMiEntry.ApsMi.Mi.BillNo,
                    MaterialId = oldApsMiEntry.ApsMi.MaterialId,
                    MaterialNumber = oldApsMiEntry.ApsMi.Material.Number,
                    MaterialName = oldApsMiEntry.ApsMi.Material.Name,
                    Qty = oldApsMiEntry.ApsMi.Mi.Qty,
                    MiId = oldApsMiEntry.ApsMi.MiId,
                    DeliveryTime = oldApsMiEntry.ApsMi.Mi.DeliveryTime?.ToString("yyyy-MM-dd"),
                    FollowLineBillNo = oldApsMiEntry.ApsMi.Mi.FollowLineBillNo,
                    MaterialGroupPriority = oldApsMiEntry.ApsMi.Mi.MaterialGroupPriority
                },
                Event = new ApsGanttEvent()
                {
                    Id = oldApsMiEntry.Id,
                    ResourceId = $"{input.NewLineId}|{input.MiId}",
                    Title = oldApsMiEntry.Qty.ToString("0.####") ?? "",
                    Start = oldApsMiEntry.Date,
                    End = oldApsMiEntry.Date.AddDays(1).AddSeconds(-1),
                    Qty = oldApsMiEntry.Qty,
                    ToTalUseMinutes = oldApsMiEntry.Qty * oldApsMiEntry.WorkingMinutes,
                    MiBillNo = oldApsMiEntry.ApsMi.MiBillNo,
                    LineId = oldApsMiEntry.LineId,
                    WorkingMinutes = oldApsMiEntry.WorkingMinutes,
                    FinishQty = oldApsMiEntry.FinishQty
                },
                Duration = 0
            };
        }

        // When the full quantity is removed, the entry is deleted and null tells the caller the
        // event is gone.
        await Rep.Change<ApsTempMiEntry>().DeleteAsync(oldApsMiEntry);
        return null;
    }

    [HttpPost("tempAddLineLookupQuery")]
    public async Task<SqlSugarPagedList<LookupOutput>> TempAddLineLookupQuery(ApsGanttAddLineQueryInput input)
    {
        // The entry's material is looked up so the line lookup is limited to lines for that
        // material.
        var apsMiEntry = await Rep.Change<ApsTempMiEntry>().AsQueryable().Includes(r => r.ApsMi).FirstAsync(r => r.Id == input.ApsMiEntryId);
        return await LineLookupQuery(new ApsGanttLineQueryInput { MaterialId = apsMiEntry.ApsMi.MaterialId });
    }

    /// <summary>
    /// Clears every temporary schedule header and entry. Each table's Ids are loaded first and then
    /// deleted by Id, all inside one unit of work.
    /// </summary>
    [HttpPost("delTempGantt")]
    [UnitOfWork]
    public async Task DelTempGantt()
    {
        //清除排程数据
        var apsTempMis = await Rep.Change<ApsTempMi>().AsQueryable().ToListAsync();
        //清空事件记录
        var apsTempMiEntrys = await Rep.Change<ApsTempMiEntry>().AsQueryable().ToListAsync();
        await Rep.Change<ApsTempMi>().DeleteByIdsAsync(apsTempMis.Select(r => (object)r.Id).ToArray());
        await Rep.Change<ApsTempMiEntry>().DeleteByIdsAsync(apsTempMiEntrys.Select(r => (object)r.Id).ToArray());
    }
}
