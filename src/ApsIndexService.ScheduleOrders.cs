/*
 * Schedules a batch of production orders onto lines and working days, writing the resulting daily
 * entries into the matching ApsMi records in saveApsMis. It first rejects the batch on pending
 * temporary data or duplicate group priorities, then works out the scheduling window from delivery
 * dates and working days. Each order waits until orders with a greater group priority on the same
 * follow-line number have been scheduled. It is then tried line by line, on cloned line and order
 * objects, and a result is committed only when it is accepted. Shortfalls are either collected as
 * errors or pushed past the delivery window with OverDateSchedule.
 */
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

/// <summary>
/// 生产排程服务
/// </summary>
public partial class ApsIndexService : IDynamicApiController, ITransient
{
    /// <summary>
    /// 按产线和日期排程制令单
    /// </summary>
    private async Task<object> ScheduleOrders(List<ApsMiOrderDto> orders, DateTime startDate, ApsSetting apsSetting,
        List<ApsMi> saveApsMis, List<long> appointLineIds, bool isTempRe, bool isTemp, bool isException, bool isDesc)
    {
        // When isTempRe is set, any existing ApsTempMiEntry row stops the run before anything is
        // recalculated.
        var anyTempDatas = await Rep.Change<ApsTempMiEntry>().AsQueryable().AnyAsync();
        if (anyTempDatas && isTempRe)
            throw Oops.Bah("有预排程数据,请先保存或者删除预排程后重试");

        // Orders with no group priority are ignored here; among the rest, a follow-line bill
        // number may carry each priority only once, and every offending bill number is listed in
        // one message.
        var groupOrders = orders.Where(r => r.MaterialGroupPriority != BdMaterialGroupPriority.None).GroupBy(r => new
        {
            r.FollowLineBillNo,
            r.MaterialGroupPriority
        }).Select(r => new
        {
            r.Key.FollowLineBillNo,
            r.Key.MaterialGroupPriority,
            Count = r.Count()
        }).ToList();
        if (groupOrders.Any(r => r.Count > 1))
        {
            var followLineBillNos = groupOrders.Where(r => r.Count > 1).Select(r => r.FollowLineBillNo).ToList();
            throw Oops.Bah($"[{string.Join(",", followLineBillNos)}]相同随线单号,有重复的优先级别");
        }

        var apsLineDtos = new List<ApsLineDto>();
        // Orders are reset to startDate only for a normal run; a temporary run keeps their current
        // calculation state.
        if (!isTemp)
            orders.ForEach(r => ResetOrderForSchedule(r, startDate, apsSetting));

        // The window ends EarlyDays before the latest delivery, e.g. delivery on day 20 with
        // EarlyDays 3 gives day 17.
        var lastDate = orders.Max(r => r.DeliveryTime).Date.AddDays(-apsSetting.EarlyDays);
        //排程区间内的工作日
        var workTimes = await Rep.Change<ApsWorkTime>()
            .AsQueryable()
            .Where(r => r.CurDate >= startDate && r.CurDate <= lastDate)
            .GroupBy(r => r.CurDate)
            .Select(r => r.CurDate)
            .ToListAsync();

        var errors = new List<string>();
        foreach (var order in orders)
        {
            // First throws when the order has no ApsMi in saveApsMis, so the caller must supply
            // one per order.
            var saveApsMi = saveApsMis.First(r => r.MiId == order.MiId);
            //同随线单号中优先级别更靠后的制令单
            var levelMis = await Rep.Change<PrdMi>()
                .AsQueryable()
                .Where(t1 => t1.DocumentStatus == DocumentStatus.Approved &&
                             t1.Status != PrdMiStatus.已完结 &&
                             t1.FollowLineBillNo == order.FollowLineBillNo &&
                             t1.MaterialGroupPriority != null &&
                             t1.MaterialGroupPriority > order.MaterialGroupPriority)
                .ToListAsync();

            var scheduleStartDate = startDate;
            if (levelMis.Count > 0)
            {
                if (isTempRe)
                {
                    // Each blocking order must already be covered from today on by stored plus
                    // in-batch quantities, e.g. Qty 100, HeadFinishQty 20, stored 50, saved 20
                    // gives 70 < 80 and reports 10 unscheduled.
                    foreach (var levelMi in levelMis)
                    {
                        var scheduledQty = Rep.Change<ApsMi>()
                            .AsQueryable()
                            .LeftJoin<ApsMiEntry>((t1, t2) => t1.Id == t2.ApsMiId)
                            .Where((t1, t2) => t1.MiId == levelMi.Id)
                            .Where((t1, t2) => t2.Date >= DateTime.Now.Date)
                            .Sum((t1, t2) => t2.Qty - t2.FinishQty);
                        var savedQty = saveApsMis.FirstOrDefault(r => r.MiId == levelMi.Id)?.Entries
                            .Sum(r => r.Qty - r.FinishQty) ?? 0;
                        if (scheduledQty + savedQty < levelMi.Qty - levelMi.HeadFinishQty)
                            throw Oops.Bah($"制令单[{levelMi.BillNo}]还有数量[{levelMi.Qty - levelMi.HeadFinishQty - scheduledQty - savedQty}]没排");
                    }

                    // The last date already used by the blocking orders, from today on, becomes
                    // the starting point.
                    scheduleStartDate = Rep.Change<ApsMi>()
                        .AsQueryable()
                        .LeftJoin<ApsMiEntry>((t1, t2) => t1.Id == t2.ApsMiId)
                        .Where((t1, t2) => levelMis.Select(r => r.Id).ToList().Contains(t1.MiId))
                        .Where((t1, t2) => t2.Date >= DateTime.Now.Date)
                        .Max((t1, t2) => t2.Date);
                }
                else
                {
                    scheduleStartDate = Rep.Change<ApsTempMi>()
                        .AsQueryable()
                        .LeftJoin<ApsTempMiEntry>((t1, t2) => t1.Id == t2.ApsMiId)
                        .Where((t1, t2) => levelMis.Select(r => r.Id).ToList().Contains(t1.MiId))
                        .Where((t1, t2) => t2.Date >= DateTime.Now.Date)
                        .Max((t1, t2) => t2.Date);
                }

                // Entries created earlier in this same batch also count, because they are not in
                // the database yet.
                var savedDates = saveApsMis
                    .Where(r => levelMis.Any(l => l.Id == r.MiId))
                    .SelectMany(r => r.Entries)
                    .Where(e => e.Date >= DateTime.Now.Date)
                    .Select(e => e.Date)
                    .ToList();
                DateTime? savedLastDate = savedDates.Any() ? savedDates.Max() : null;
                // A DateTime.MinValue result means no stored entry was found, so it is not
                // advanced; otherwise the order starts the next day.
                if (scheduleStartDate > DateTime.MinValue)
                    scheduleStartDate = scheduleStartDate.AddDays(1);
                savedLastDate = savedLastDate?.AddDays(1);
                // The later of the two candidates wins, e.g. stored day 10 gives 11 and saved day
                // 12 gives 13, so scheduling starts on day 13.
                scheduleStartDate = !savedLastDate.HasValue
                    ? scheduleStartDate
                    : scheduleStartDate > savedLastDate.Value ? scheduleStartDate : savedLastDate.Value;
            }

            // In exception mode any delay caused by a blocking order is an error rather than a
            // later start.
            if (isException && scheduleStartDate != startDate)
                throw Oops.Bah($"制令单[{order.MiBillNo}],最早排程时间为[{scheduleStartDate}]");

            // Lines are matched by LineId in apsLineDtos, which lives for the whole orders loop,
            // so capacity committed for one order is seen by the next.
            var materialLines = await GetApsLineDtos(order, startDate, lastDate, apsLineDtos, appointLineIds, isTemp);
            for (var i = 0; i < materialLines.Count; i++)
            {
                var apsMaterialLine = materialLines[i];
                if (order.CalcQty <= 0)
                    break;

                var lineDto = apsLineDtos.FirstOrDefault(r => r.LineId == apsMaterialLine.LineId);
                if (lineDto == null)
                    continue;

                // Adapt makes new copies, so a trial can use capacity and reduce CalcQty without
                // touching the shared line or the order until the result is accepted.
                var calcLineDto = lineDto.Adapt<ApsLineDto>();
                var calcOrder = order.Adapt<ApsMiOrderDto>();
                var result = LineToDateOrderSchedule(new ApsLineToDateOrderSchduleInput()
                {
                    CalcLineDto = calcLineDto,
                    Order = calcOrder,
                    ApsMaterialLine = apsMaterialLine,
                    SaveApiMi = saveApsMi,
                    ApsSetting = apsSetting,
                    WorkTimes = workTimes,
                    IsDesc = isDesc,
                    StartDate = scheduleStartDate,
                    SaveApsMis = saveApsMis,
                    IsTemp = isTemp
                });
                // The && binds first: a result is kept when it fully covers the order and
                // qualifies, or unconditionally once IsTryScheduling has been set by an earlier
                // trial.
                if (calcOrder.CalcQty <= 0 && result.IsQualify || order.IsTryScheduling)
                {
                    order.CalcQty = calcOrder.CalcQty;
                    CopyEntryUsage(lineDto, calcLineDto);
                    saveApsMi.Entries.AddRange(result.ApsMiEntries);
                    continue;
                }

                //同优先级的其他产线尝试排程
                var next = i + 1;
                // Only the lines directly after this one that have the same LinePriority are
                // tried, in list order; lines without a line DTO are skipped.
                while (materialLines.Count - 1 >= next && materialLines[next].LinePriority == apsMaterialLine.LinePriority)
                {
                    order.IsTryScheduling = true;
                    var tryMaterialLine = materialLines[next];
                    next++;
                    var tryLineDto = apsLineDtos.FirstOrDefault(r => r.LineId == tryMaterialLine.LineId);
                    if (tryLineDto == null)
                        continue;

                    var tryCalcLineDto = tryLineDto.Adapt<ApsLineDto>();
                    var tryOrder = order.Adapt<ApsMiOrderDto>();
                    // Trial runs pass IsTemp as false whatever isTemp is.
                    var tryResult = LineToDateOrderSchedule(new ApsLineToDateOrderSchduleInput()
                    {
                        CalcLineDto = tryCalcLineDto,
                        Order = tryOrder,
                        ApsMaterialLine = tryMaterialLine,
                        SaveApiMi = saveApsMi,
                        ApsSetting = apsSetting,
                        WorkTimes = workTimes,
                        IsDesc = isDesc,
                        IsTemp = false,
                        StartDate = scheduleStartDate,
                        SaveApsMis = saveApsMis
                    });
                    // The first alternative line that covers the whole remaining quantity and
                    // qualifies is committed, and the search stops there.
                    if (tryOrder.CalcQty <= 0 && tryResult.IsQualify)
                    {
                        order.CalcQty = tryOrder.CalcQty;
                        CopyEntryUsage(tryLineDto, tryCalcLineDto);
                        saveApsMi.Entries.AddRange(tryResult.ApsMiEntries);
                        break;
                    }
                }

                // If no alternative covered everything, the partial result from the current line
                // is committed, and the outer loop moves on with the remaining quantity.
                if (order.CalcQty > 0)
                {
                    order.CalcQty = calcOrder.CalcQty;
                    CopyEntryUsage(lineDto, calcLineDto);
                    saveApsMi.Entries.AddRange(result.ApsMiEntries);
                }
            }

            // In a normal run the unmet quantity becomes an error naming the last line tried, and
            // nothing is scheduled past the window.
            if (!isTemp)
            {
                if (order.CalcQty > 0)
                    errors.Add($"产线[{(materialLines.Count > 0 ? materialLines[materialLines.Count - 1].Line.Name : "")}], 制令单[{order.MiBillNo}], 交期不满足排程, 还有[{order.CalcQty}]数量未排程");
                continue;
            }

            //超出交期的数量继续排程
            var firstMaterialLine = materialLines[0];
            var maxWorkDate = await Rep.Change<ApsWorkTime>().AsQueryable().MaxAsync(r => r.CurDate);
            await OverDateSchedule(order, lastDate, apsLineDtos, firstMaterialLine.LineId, saveApsMi, apsSetting, maxWorkDate, scheduleStartDate);
        }

        // Errors from all orders are reported together, so one failing order does not hide the
        // others.
        if (errors.Count > 0)
            throw Oops.Bah("排程失败:\r\n" + string.Join("\r\n", errors));
        return null;

        // Pairs the entries by position, which matches a clone made from the target, and copies
        // only the three usage fields back onto the shared line.
        static void CopyEntryUsage(ApsLineDto target, ApsLineDto source)
        {
            for (var k = 0; k < target.Entries.Count; k++)
            {
                target.Entries[k].UseShiftDurationMinute = source.Entries[k].UseShiftDurationMinute;
                target.Entries[k].UseCapacity = source.Entries[k].UseCapacity;
                target.Entries[k].UseShiftDuration = source.Entries[k].UseShiftDuration;
            }
        }
    }
}
