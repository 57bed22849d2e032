/*
 * Serves the manual Gantt-chart endpoints for the production schedule: splitting, trimming, moving
 * and deleting scheduled quantities, listing eligible lines and unplanned days, rescheduling
 * lines, and starting or cancelling order scheduling. Each manual edit loads an ApsMiEntry, which
 * is one line's quantity for one day, with its ApsMi and manufacturing order. It validates the
 * request, adjusts Qty and recomputes TotalWorkingMinutes as Qty × WorkingMinutes, then writes the
 * change. Split and reschedule flows rebuild entries and hand them to Drop or SaveApsMi, which
 * re-totals each ApsMi from both its new entries and the ones already stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

public partial class ApsIndexService : IDynamicApiController, ITransient
{
    /// <summary>
    /// 手工排程拆分
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("eventSplit")]
    [UnitOfWork]
    public async Task<ApsGanttResourceEvent> EventSplit(ApsGanttEventDropInput input)
    {
        // The ApsMi and Mi navigations are needed for the order check below, and the resulting
        // entry is passed on to Drop.
        var oldApsMiEntry = await Rep.Change<ApsMiEntry>().AsQueryable().IncludeNavCol()
            .Includes(r => r.ApsMi)
            .Includes(r => r.ApsMi.Mi)
            .FirstAsync(r => r.Id == input.ApsMiEntryId);
        if (oldApsMiEntry == null)
            throw Oops.Bah("甘特图加载有误,请刷新后再手工排程");
        // The split is rejected only when both the date and the line are unchanged, so moving part
        // of the quantity to another line on the same day is allowed.
        if (oldApsMiEntry.Date == input.NewDate && oldApsMiEntry.LineId == input.NewLineId)
            throw Oops.Bah("不能拆分到同一日期");
        if (oldApsMiEntry.ApsMi.MiId != input.MiId)
            throw Oops.Bah("不能拆分不不同制令单");
        if (input.Qty == 0)
            throw Oops.Bah("拆分数量不能为0");
        if (oldApsMiEntry.Qty < input.Qty)
            throw Oops.Bah("拆分数量不能大于源数量");
        // A partial split clones the entry with Adapt, so the new row starts with every field of
        // the source, including Date and LineId, before Drop relocates it. For example, splitting
        // 30 off 100 leaves the source at 70 and creates a row of 30.
        if (oldApsMiEntry.Qty != input.Qty)
        {
            var newApsMiEntry = oldApsMiEntry.Adapt<ApsMiEntry>();
            newApsMiEntry.Qty = input.Qty;
            newApsMiEntry.Id = YitIdHelper.NextId();

            // The remainder's total minutes are recomputed from the reduced Qty, e.g. 70 ×
            // WorkingMinutes.
            oldApsMiEntry.Qty -= input.Qty;
            oldApsMiEntry.TotalWorkingMinutes = oldApsMiEntry.Qty * oldApsMiEntry.WorkingMinutes;

            // The new row must be inserted before Drop runs, because Drop receives only its id and
            // has to find it.
            await Rep.Change<ApsMiEntry>().InsertAsync(newApsMiEntry);
            await Rep.Change<ApsMiEntry>().UpdateAsync(oldApsMiEntry);

            return await Drop(new ApsGanttEventDropInput
            {
                ApsMiEntryId = newApsMiEntry.Id,
                NewLineId = input.NewLineId,
                NewDate = input.NewDate,
                Qty = input.Qty,
                MiId = input.MiId
            });
        }

        // When the whole quantity is split, no copy is made and the original entry itself is
        // dropped onto the target line and date.
        return await Drop(new ApsGanttEventDropInput
        {
            ApsMiEntryId = input.ApsMiEntryId,
            NewLineId = input.NewLineId,
            NewDate = input.NewDate,
            Qty = input.Qty,
            MiId = input.MiId
        });
    }

    /// <summary>
    /// 甘特图删除数量
    /// </summary>
    /// <param name="input"></param>
    /// <exception cref="Exception"></exception>
    [HttpPost("eventDelQty")]
    [UnitOfWork]
    public async Task<ApsGanttResourceEvent> EventDelQty(ApsGanttEventDropInput input)
    {
        //排程没有数据才可以删除
        if (await Rep.Change<ApsTempMiEntry>().AsQueryable().AnyAsync())
            throw Oops.Bah("有预排程数据,请先保存或者删除预排程后重试");

        // The Material and Mi navigations feed the resource fields of the event returned for a
        // partial delete.
        var oldApsMiEntry = await Rep.Change<ApsMiEntry>().AsQueryable().IncludeNavCol()
            .Includes(x => x.ApsMi)
            .Includes(r => r.ApsMi.Material)
            .Includes(x => x.ApsMi.Mi)
            .FirstAsync(r => r.Id == input.ApsMiEntryId);
        if (oldApsMiEntry == null)
            throw Oops.Bah("甘特图加载有误,请刷新后再手工排程");
        if (input.Qty == 0)
            throw Oops.Bah("删除数量不能为0");
        if (oldApsMiEntry.Qty < input.Qty)
            throw Oops.Bah("删除数量不能大于源数量");
        // A partial delete keeps the entry with the remaining quantity. For example, deleting 30
        // of 100 leaves 70 and sets TotalWorkingMinutes to 70 × WorkingMinutes.
        if (oldApsMiEntry.Qty != input.Qty)
        {
            oldApsMiEntry.Qty -= input.Qty;
            oldApsMiEntry.TotalWorkingMinutes = oldApsMiEntry.Qty * oldApsMiEntry.WorkingMinutes;

            await Rep.Change<ApsMiEntry>().UpdateAsync(oldApsMiEntry);
            // The event spans the whole entry day, ending one second before the next midnight.
            // Both the resource id and the event's ResourceId use the "line|order" form so they
            // link to each other.
            return new ApsGanttResourceEvent()
            {
                Resource = new ApsGanttResource()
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
                    DeliveryTime = oldApsMiEntry.ApsMi.Mi.DeliveryTime?.ToString("yyyy-MM-dd"),
                    FollowLineBillNo = oldApsMiEntry.ApsMi.Mi.FollowLineBillNo,
                    MaterialGroupPriority = oldApsMiEntry.ApsMi.Mi.MaterialGroupPriority,
                    MiId = oldApsMiEntry.ApsMi.MiId
                },
                Event = new ApsGanttEvent()
                {
                    Id = oldApsMiEntry.Id,
                    ResourceId = $"{input.NewLineId}|{input.MiId}",
                    Title = oldApsMiEntry.Qty.ToString("0.####"),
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
        else
        {
            // Deleting the full quantity removes the row, and the caller receives null instead of
            // an event.
            await Rep.Change<ApsMiEntry>().DeleteAsync(oldApsMiEntry);
            return null!;
        }
    }

    /// <summary>
    /// 甘特图-新增生产线查询
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("addLineLookupQuery")]
    public async Task<SqlSugarPagedList<LookupOutput>> AddLineLookupQuery(ApsGanttAddLineQueryInput input)
    {
        // Only the entry's material matters here; the page and filter fields come unchanged from
        // the input.
        var apsMiEntry = await Rep.Change<ApsMiEntry>().AsQueryable()
            .Includes(r => r.ApsMi)
            .FirstAsync(r => r.Id == input.ApsMiEntryId);
        var queryInput = input.Adapt<ApsGanttLineQueryInput>();
        queryInput.MaterialId = apsMiEntry.ApsMi.MaterialId;

        return await LineLookupQuery(queryInput);
    }

    /// <summary>
    /// 甘特图-生产线查询
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("lineLookupQuery")]
    public async Task<SqlSugarPagedList<LookupOutput>> LineLookupQuery(ApsGanttLineQueryInput input)
    {
        // Lists only lines mapped to the material in ApsMaterialLine whose PrdLine is not
        // forbidden. Keyword matches either number or name, and the Number and Name filters are
        // applied as well when they are set.
        return await Rep.Change<ApsMaterialLine>().AsQueryable()
            .LeftJoin<PrdLine>((t1, t2) => t1.LineId == t2.Id)
            .Where((t1, t2) => t1.MaterialId == input.MaterialId && t2.IsForbid == false)
            .WhereIF(!string.IsNullOrEmpty(input.Keyword), (t1, t2) => t2.Number.Contains(input.Keyword) || t2.Name.Contains(input.Keyword))
            .WhereIF(!string.IsNullOrEmpty(input.Number), (t1, t2) => t2.Number.Contains(input.Number))
            .WhereIF(!string.IsNullOrEmpty(input.Name), (t1, t2) => t2.Name.Contains(input.Name))
            .Select((t1, t2) => new LookupOutput
            {
                Id = t1.LineId,
                Number = t2.Number,
                Name = t2.Name
            })
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 甘特图-往左侧表格中添加数据
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("setAddDate")]
    public async Task<List<string>> SetAddDate(ApsGanttSetAddDateInput input)
    {
        // The window covers Days + 2 calendar days, from StartDate to StartDate + Days + 1. With
        // Days = 2 and start day D, it runs from D to D+3.
        var endDate = input.StartDate.AddDays(input.Days + 1);
        //获取当前已经排程的工作日
        var workDates = await Rep.Change<ApsWorkTime>().AsQueryable()
            .Where(r => r.CurDate >= input.StartDate && r.CurDate <= endDate)
            .GroupBy(r => r.CurDate)
            .Select(r => r.CurDate)
            .ToListAsync();

        var result = new List<string>();
        // Each day of the window is reported when no ApsWorkTime row has that exact CurDate. The
        // match is on the full DateTime value, so StartDate's time part has to agree with the
        // stored dates.
        for (var i = 0; i <= input.Days + 1; i++)
        {
            var dt = input.StartDate.AddDays(i);
            if (!workDates.Contains(dt))
            {
                result.Add(dt.ToString("yyyy-MM-dd"));
            }
        }

        return result;
    }

    /// <summary>
    /// 重新排程
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("reSchedule")]
    [UnitOfWork]
    public async Task ReSchedule(ApsGanttReScheduleInput input)
    {
        //获取排程设置
        var apsSetting = await GetApsSetting();
        // Days before today + StartScheduleDays are left untouched; only entries on or after that
        // date are rebuilt.
        var nowDate = DateTime.Now.Date.AddDays(apsSetting.StartScheduleDays);
        //获取排程生产线
        var lineIds = await Rep.Change<ApsMiEntry>().AsQueryable()
            .Where(t1 => t1.Date >= nowDate && input.LineIds.Contains(t1.LineId))
            .Select(t1 => t1.LineId).Distinct().ToListAsync();
        // Requested lines that have no entries from nowDate onward do not appear in lineIds and
        // are skipped.
        foreach (var lineId in lineIds)
        {
            //获取当前制令单的明细
            var oldApsMiEntries = await Rep.Change<ApsMiEntry>().AsQueryable().IncludeNavCol()
                .Where(t1 => t1.Date >= nowDate && t1.LineId == lineId)
                .ToListAsync();
            //获取生产线排程明细
            var delIds = oldApsMiEntries.Select(r => (object)r.Id).ToList();
            // The entries are deleted before SaveApsMi runs, because SaveApsMi adds the quantities
            // of entries still stored to each ApsMi. Removing them first keeps them from being
            // counted twice next to the rebuilt ones.
            await Rep.Change<ApsMiEntry>().DeleteByIdsAsync(delIds.ToArray());
            var apsMis = await LineReSchedule(oldApsMiEntries, apsSetting, nowDate, lineId);
            await SaveApsMi(apsMis);
        }
    }


    /// <summary>
    /// 获取甘特图报表数据
    /// </summary>
    /// <returns></returns>
    [HttpPost("getGanttReport")]
    public async Task<ApsGanttOutput> GetGanttReport(int beforeDay)
    {
        // Only an upper limit is checked. A negative beforeDay moves the start date after today.
        if (beforeDay > 90)
            throw Oops.Bah("提前天数不能大于90天");
        var startDt = DateTime.Now.Date.AddDays(-beforeDay);
        // The report starts beforeDay days before today, and an empty result is reported as an
        // error instead of an empty chart.
        var data = await GetSysGantt(startDt);
        if (data is null || data.Events is null || data.Events.Count == 0)
            throw Oops.Bah("没有排程数据");
        return data;
    }

    /// <summary>
    /// 订单排程
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("orderSchedule")]
    [UnitOfWork]
    public async Task<object> OrderSchedule(ApsIndexOrderScheduleInput input)
    {
        return await ScheduleFull(input, false);
    }

    /// <summary>
    /// Identical to OrderSchedule except that it passes true as ScheduleFull's second argument.
    /// </summary>
    [HttpPost("descOrderSchedule")]
    [UnitOfWork]
    public async Task<object> DescOrderSchedule(ApsIndexOrderScheduleInput input)
    {
        return await ScheduleFull(input, true);
    }

    /// <summary>
    /// 取消排程
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("delSchedule")]
    [UnitOfWork]
    public async Task<object> DelSchedule(ApsIndexOrderScheduleInput input)
    {
        //排程没有数据才可以删除
        if (await Rep.Change<ApsTempMiEntry>().AsQueryable().AnyAsync())
            throw Oops.Bah("有预排程数据,请先保存或者删除预排程后重试");
        // Cancellation is allowed only when the temporary pre-schedule table is completely empty,
        // whichever orders those rows belong to.
        return await InternalDeleteSchedule(input);
    }

    #region 内部方法

    /// <summary>
    /// 保存
    /// </summary>
    /// <returns></returns>
    private async Task SaveApsMi(List<ApsMi> apsMis)
    {
        // Stored entries are read once, before any insert in the loop, so the sums below count
        // each stored row once. The newly inserted entries are added through apsMi.Entries
        // instead.
        var oldMiEntries = await Rep.Change<ApsMiEntry>().AsQueryable().Where(r => apsMis.Select(m => m.Id).ToList().Contains(r.ApsMiId)).ToListAsync();
        foreach (var apsMi in apsMis)
        {
            // ScheduleQty adds the new and the stored entries. With new entries of 40 and 60 and a
            // stored entry of 50, it becomes 150.
            apsMi.ScheduleQty = apsMi.Entries.Sum(r => r.Qty);
            apsMi.ScheduleQty += oldMiEntries.Where(r => r.ApsMiId == apsMi.Id).Sum(r => r.Qty);
            // Total minutes are summed in the same two parts, from each entry's precomputed
            // TotalWorkingMinutes.
            apsMi.TotalWorkingMinutes = apsMi.Entries.Sum(r => r.TotalWorkingMinutes) + oldMiEntries.Where(r => r.ApsMiId == apsMi.Id).Sum(r => r.TotalWorkingMinutes);
            // The ApsMi header is saved before its entries are inserted.
            await Rep.InsertOrUpdateAsync(apsMi);
            await Rep.Change<ApsMiEntry>().InsertRangeAsync(apsMi.Entries);
        }
    }

    /// <summary>
    /// 获取排程ApsMi
    /// </summary>
    /// <returns></returns>
    private async Task<List<ApsMi>> GetScheduleApsMi(List<ApsMiOrderDto> orders, List<long> miIds)
    {
        //查询现在生产制令单已有的History
        var oldMis = await Rep.Change<ApsMi>().AsQueryable().IncludeNavCol()
            .Where(r => miIds.Contains(r.MiId)).ToListAsync();
        // Existing ApsMi records get their entries cleared, so Entries holds only the rows
        // produced by this run. SaveApsMi then adds the stored rows from the database separately.
        oldMis.ForEach(r => r.Entries = new List<ApsMiEntry>());
        var saveApsMis = new List<ApsMi>();
        foreach (var order in orders)
        {
            // An order whose MiId already has an ApsMi reuses that object. If several orders share
            // the MiId, the same instance is added once per order.
            var oldMi = oldMis.Any(r => r.MiId == order.MiId);
            if (oldMi)
            {
                saveApsMis.Add(oldMis.First(r => r.MiId == order.MiId));
            }
            else
            {
                // A new ApsMi gets a fresh id, NotSchedule status and its order and material
                // loaded individually, one query each per new order.
                var apsMi = new ApsMi
                {
                    Id = YitIdHelper.NextId(),
                    MiId = order.MiId,
                    MiBillNo = order.MiBillNo,
                    Mi = await Rep.Change<PrdMi>().AsQueryable().IncludeNavCol()
                        .FirstAsync(r => r.Id == order.MiId),
                    MaterialId = order.MaterialId,
                    Material = await Rep.Change<BdMaterial>().AsQueryable().IncludeNavCol()
                        .FirstAsync(r => r.Id == order.MaterialId),
                    Status = ApsMiStatus.NotSchedule,
                    MiQty = order.MoQty,
                    Entries = new List<ApsMiEntry>()
                };
                saveApsMis.Add(apsMi);
            }
        }

        return saveApsMis;
    }

    #endregion
}
