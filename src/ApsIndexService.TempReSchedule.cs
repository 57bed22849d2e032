/*
 * Rebuilds the trial schedule for the requested production lines from a configured start date
 * onward. For each line that has trial entries on or after that date, it deletes those entries and
 * rebuilds order quantities from them. It then reruns the shared scheduler limited to that line,
 * colours the new entries and saves them.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.RemoteRequest.Extensions;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using NewLife.Reflection;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application;

/// <summary>
/// 订单与产品表服务
/// </summary>
public partial class ApsIndexService : IDynamicApiController, ITransient
{
    /// <summary>
    /// 试排程重排
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("tempReSchedule"), UnitOfWork]
    public async Task TempReSchedule(ApsGanttReScheduleInput input)
    {
        // 获取默认设置
        var apsSetting = await GetApsSetting();
        // Start date is today plus StartScheduleDays; with a value of 2, only entries dated two
        // days ahead or later are rescheduled and earlier ones stay.
        var nowDate = DateTime.Now.Date.AddDays(apsSetting.StartScheduleDays);
        // Requested lines with no entries from the start date are skipped entirely.
        var reLineIds = await Rep.Change<ApsTempMiEntry>().AsQueryable().Where(t1 => t1.Date >= nowDate && input.LineIds.Contains(t1.LineId))
            .Select(t1 => t1.LineId).Distinct().ToListAsync();
        foreach (var lineId in reLineIds)
        {
            var oldApsMiEntries = await Rep.Change<ApsTempMiEntry>().AsQueryable().IncludeNavCol(false).Where(t1 => t1.Date >= nowDate && t1.LineId == lineId).ToListAsync();
            var oldIds = oldApsMiEntries.Select(r => (object)r.Id).ToList();
            // The deleted entries stay in memory, where they are the source of the quantities to
            // reschedule.
            await Rep.Change<ApsTempMiEntry>().DeleteByIdsAsync(oldIds.ToArray());
            // 根据本次选中的计划任务 先更新订单优先级 再更新本次时间产线重排时间
            var saveApsMis = await TempLineReSchedule(oldApsMiEntries, apsSetting, nowDate, lineId);
            await SaveApsTempMi(saveApsMis);
        }
    }

    private async Task<List<ApsTempMi>> TempLineReSchedule(List<ApsTempMiEntry> oldApsMiEntries, ApsSetting apsSetting, DateTime startDate, long lineId)
    {
        var oldApsMiIds = oldApsMiEntries.Select(x => x.ApsMiId).ToList().Distinct();
        var oldApsMis = await Rep.Change<ApsTempMi>().AsQueryable().Includes(r => r.Mi)
            .Where(r => oldApsMiIds.Contains(r.Id)).ToListAsync();
        // 清空明细
        oldApsMis.ForEach(r => r.Entries = new());
        var miIds = oldApsMis.Select(r => r.MiId).Distinct().ToList();
        var tempOrderList = await QueryMiPriority(apsSetting, miIds, false);
        foreach (var order in tempOrderList)
        {
            // Quantity is the sum of the deleted entries for this order, e.g. entries of 30 and 20
            // give 50, so only the part from the start date onward is rescheduled.
            order.Qty = oldApsMiEntries.Where(r => oldApsMis.Any(m => m.Id == r.ApsMiId && m.MiId == order.MiId)).Sum(r => r.Qty);
            order.CalcQty = order.Qty;
        }
        // 重排
        var apsMis = oldApsMis.Adapt<List<ApsMi>>();
        await Schedule(tempOrderList, apsMis, apsSetting, startDate, false, new List<long>() { lineId }, true, false, false);

        // 重排成临时单排程
        var saveApsMis = apsMis.Adapt<List<ApsTempMi>>();
        foreach (var saveApsMi in saveApsMis)
        {
            saveApsMi.Entries.ForEach(r => r.Color = TempColor);
            saveApsMi.Entries.ForEach(r =>
            {
                // An entry dated after the order's delivery time gets the overdue colour instead.
                if (saveApsMi.Mi.DeliveryTime < r.Date)
                {
                    r.Color = TempOverColor;
                }
            });
        }
        return saveApsMis;
    }

    private async Task SaveApsTempMi(List<ApsTempMi> saveApsTempMis)
    {
        // 保存排程
        foreach (var saveApsTempMi in saveApsTempMis)
        {
            // Parents are upserted, but entries are plainly inserted because the old ones were
            // deleted beforehand.
            await Rep.Change<ApsTempMi>().InsertOrUpdateAsync(saveApsTempMi);
            await Rep.Change<ApsTempMiEntry>().InsertRangeAsync(saveApsTempMi.Entries);
        }
    }
}
