/*
 * Schedules production orders onto production lines. ScheduleFull validates the selected orders,
 * puts them in priority order, subtracts quantities already in schedule entries and hands the rest
 * to ScheduleOrders with a start date offset by the setting's StartScheduleDays. Line capacity
 * comes from GetApsLineDtos, which fills each line's per-day shift minutes and used minutes
 * through GetLineEntryDto, reading either formal entries or the temporary entries of
 * pre-scheduling. After scheduling, the bills are marked Scheduled, given copies of order and
 * material details and saved, and the orders are flagged as APS-generated; InternalDeleteSchedule
 * removes the bills and entries and clears that flag.
 */
using Lanvirex.Core.Extension;
namespace Lanvirex.Application;

/// <summary>
/// 排程：整单排程、取消排程、制令单优先级，以及产线每日班次分钟与已占用分钟的计算。
/// </summary>
public partial class ApsIndexService
{
    /// <summary>
    /// 从今天起 StartScheduleDays 天后开始，按优先级把所选制令单未排的数量排到产线上。
    /// </summary>
    private async Task<object> ScheduleFull(ApsIndexOrderScheduleInput input, bool isDesc)
    {
        // A null or empty selection is rejected before any database work.
        if (input.MiIds == null || input.MiIds.Count == 0)
            throw Oops.Bah("请选择要排程的制令单");
        var apsSetting = await GetApsSetting();
        await ValidateMi(apsSetting, input.MiIds);
        // isCustomerFirst is false here, so the order comes from Query客户交期优先.
        var orders = await QueryMiPriority(apsSetting, input.MiIds, false);
        // 已排过的数量不再重复排
        var scheduled = await Rep.Change<ApsMiEntry>().AsQueryable()
            .LeftJoin<ApsMi>((e, m) => e.ApsMiId == m.Id)
            .Where((e, m) => input.MiIds.Contains(m.MiId))
            .Select((e, m) => new { m.MiId, e.Qty })
            .ToListAsync();
        // Each order's quantity drops by the sum of its existing entry quantities, e.g. 100
        // ordered with 60 already in entries leaves 40 to schedule.
        foreach (var order in orders)
            order.Qty -= scheduled.Where(r => r.MiId == order.MiId).Sum(r => r.Qty);
        // Orders with nothing left (zero or less) are dropped; if none remain the call fails.
        orders = orders.Where(r => r.Qty > 0).ToList();
        if (orders.Count == 0)
            throw Oops.Bah("制令单已全部排程");

        // Only orders with quantity left are passed on and later flagged as APS-generated.
        var miIds = orders.Select(r => r.MiId).ToList();
        var saveApsMis = await GetScheduleApsMi(orders, miIds);
        // Scheduling starts StartScheduleDays after today, e.g. 2 gives the day after tomorrow;
        // lines are not restricted and the run is formal, not temporary.
        await Schedule(orders, saveApsMis, apsSetting, DateTime.Now.Date.AddDays(apsSetting.StartScheduleDays), isDesc);
        // Every bill handed to scheduling is marked Scheduled and gets its order and material
        // copies before the save.
        foreach (var apsMi in saveApsMis)
        {
            apsMi.Status = ApsMiStatus.Scheduled;
            CopyMiInfo(apsMi);
        }
        // The bills are saved before the orders are flagged, so a failed save leaves the orders
        // unflagged.
        await SaveApsMi(saveApsMis);
        await Rep.Change<PrdMi>().AsUpdateable().SetColumns(u => new PrdMi { IsApsGenerated = true })
            .Where(u => miIds.Contains(u.Id)).ExecuteCommandAsync();
        return null;
    }

    /// <summary>
    /// 排程明细报表所读的制令单信息副本。
    /// </summary>
    private static void CopyMiInfo(ApsMi apsMi)
    {
        // A null Mi or Material leaves the copied fields null rather than throwing.
        apsMi.EsBillNo = apsMi.Mi?.EsBillNo;
        apsMi.BatchNo = apsMi.Mi?.BatchNo;
        apsMi.DeliveryTime = apsMi.Mi?.DeliveryTime;
        apsMi.MaterialNumber = apsMi.Material?.Number;
        apsMi.MaterialName = apsMi.Material?.Name;
        apsMi.MaterialSpec = apsMi.Material?.Specification;
    }

    /// <summary>
    /// 删除所选制令单的排程单与排程明细。
    /// </summary>
    private async Task<object> InternalDeleteSchedule(ApsIndexOrderScheduleInput input)
    {
        // A null id list is treated as empty, so nothing is deleted and no order is unflagged.
        var miIds = input.MiIds ?? new List<long>();
        // Bill ids are collected first so the entries can be deleted by bill id before the bills
        // themselves.
        var apsMiIds = (await Rep.AsQueryable().Where(r => miIds.Contains(r.MiId)).ToListAsync()).Select(r => r.Id).ToList();
        await Rep.Change<ApsMiEntry>().DeleteAsync(r => apsMiIds.Contains(r.ApsMiId));
        await Rep.DeleteAsync(r => apsMiIds.Contains(r.Id));
        // Clearing the flag lets ScheduleFull schedule and flag these orders again.
        await Rep.Change<PrdMi>().AsUpdateable().SetColumns(u => new PrdMi { IsApsGenerated = false })
            .Where(u => miIds.Contains(u.Id)).ExecuteCommandAsync();
        return null;
    }

    /// <summary>
    /// 制令单排程顺序：按随线单号分组、组内物料组优先级与交期排列。
    /// </summary>
    private Task<List<ApsMiOrderDto>> QueryMiPriority(ApsSetting apsSetting, List<long> miIds, bool isCustomerFirst)
        => isCustomerFirst ? Query客户优先客户交期优先(miIds) : Query客户交期优先(miIds);

    /// <summary>
    /// Forwards to ScheduleOrders in that method's argument order; by default no lines are
    /// appointed and the run is formal, not temporary and not an exception run.
    /// </summary>
    private Task<object> Schedule(List<ApsMiOrderDto> orders, List<ApsMi> saveApsMis, ApsSetting apsSetting, DateTime startDate,
        bool isDesc = false, List<long> appointLineIds = null, bool isTemp = false, bool isTempRe = false, bool isException = false)
        => ScheduleOrders(orders, startDate, apsSetting, saveApsMis, appointLineIds, isTempRe, isTemp, isException, isDesc);

    /// <summary>
    /// 排程前把待排数量恢复为整单数量。
    /// </summary>
    private static void ResetOrderForSchedule(ApsMiOrderDto order, DateTime startDate, ApsSetting apsSetting)
    {
        // CalcQty tracks what is still to be placed, so it starts from the full remaining Qty.
        order.CalcQty = order.Qty;
        order.IsTryScheduling = false;
    }

    /// <summary>
    /// 物料可用的产线（按产线优先级），并在 lineDtos 里补齐这些产线在 [beginDate, endDate] 每一天的班次与占用。
    /// </summary>
    private async Task<List<ApsMaterialLine>> GetApsLineDtos(ApsMiOrderDto order, DateTime beginDate, DateTime endDate,
        List<ApsLineDto> lineDtos, List<long> appointLineIds, bool isTemp)
    {
        // The lines are those bound to the material, limited to appointLineIds when that list is
        // non-empty; lines that are missing or forbidden are dropped after loading, and the rest
        // are sorted by LinePriority ascending.
        var materialLines = (await Rep.Change<ApsMaterialLine>().AsQueryable().IncludeNavCol()
                .Where(r => r.MaterialId == order.MaterialId)
                .WhereIF(appointLineIds != null && appointLineIds.Count > 0, r => appointLineIds.Contains(r.LineId))
                .ToListAsync())
            .Where(r => r.Line != null && !r.Line.IsForbid)
            .OrderBy(r => r.LinePriority)
            .ToList();
        foreach (var materialLine in materialLines)
        {
            // lineDtos is shared across calls, so a line seen before is reused and only its
            // missing days are added.
            var lineDto = lineDtos.FirstOrDefault(r => r.LineId == materialLine.LineId);
            if (lineDto == null)
                lineDtos.Add(lineDto = new ApsLineDto { LineId = materialLine.LineId });
            // Both ends are inclusive: a range from the 1st to the 3rd covers three days.
            for (var date = beginDate.Date; date <= endDate.Date; date = date.AddDays(1))
            {
                // Days already present are not fetched again.
                if (lineDto.Entries.All(e => e.CurDate != date))
                    lineDto.Entries.Add(await GetLineEntryDto(materialLine.Line, date, isTemp));
            }
            // Entries are re-sorted by date because new days may be appended after later ones.
            lineDto.Entries = lineDto.Entries.OrderBy(e => e.CurDate).ToList();
        }
        return materialLines;
    }

    /// <summary>正式排程中产线某日的班次与占用</summary>
    private Task<ApsLineEntryDto> GetApsLineEntryDtoInfo(long lineId, DateTime date, long materialId) => GetLineEntryDtoInfo(lineId, date, materialId, false);

    /// <summary>预排程中产线某日的班次与占用</summary>
    private Task<ApsLineEntryDto> GetApsTempLineEntryDtoInfo(long lineId, DateTime date, long materialId) => GetLineEntryDtoInfo(lineId, date, materialId, true);

    /// <summary>
    /// Fails when the material is not bound to the line, then builds that line's entry for the date
    /// part only.
    /// </summary>
    private async Task<ApsLineEntryDto> GetLineEntryDtoInfo(long lineId, DateTime date, long materialId, bool isTemp)
    {
        if (!await Rep.Change<ApsMaterialLine>().IsAnyAsync(r => r.LineId == lineId && r.MaterialId == materialId))
            throw Oops.Bah("物料没有绑定该产线");
        var line = await Rep.Change<PrdLine>().GetFirstAsync(r => r.Id == lineId);
        return await GetLineEntryDto(line, date.Date, isTemp);
    }

    /// <summary>
    /// 班次分钟取产线班次时长（有效的调整优先）× 60；占用为当日已排明细的工时加作业切换时间。
    /// </summary>
    private async Task<ApsLineEntryDto> GetLineEntryDto(PrdLine line, DateTime date, bool isTemp)
    {
        // Only an active adjustment whose range covers the date counts; with none, the line's own
        // shift duration is used.
        var adjust = await Rep.Change<ApsLineShiftDurationAdjust>().AsQueryable()
            .Where(r => r.LineId == line.Id && r.IsForbid == false && r.BeginDate <= date && r.EndDate >= date)
            .FirstAsync();
        // isTemp reads the temporary entries of pre-scheduling instead of formal entries; each
        // entry counts its working minutes plus its job switch time.
        var used = isTemp
            ? (await Rep.Change<ApsTempMiEntry>().GetListAsync(r => r.LineId == line.Id && r.Date == date)).Select(r => (r.Qty, Minutes: r.TotalWorkingMinutes + r.JobSwitchTime)).ToList()
            : (await Rep.Change<ApsMiEntry>().GetListAsync(r => r.LineId == line.Id && r.Date == date)).Select(r => (r.Qty, Minutes: r.TotalWorkingMinutes + r.JobSwitchTime)).ToList();
        // Example: an 8-hour shift gives 480 minutes; entries using 200+10 and 150+0 minutes give
        // 360 used minutes and a UseShiftDuration of 6.
        var useMinutes = used.Sum(r => r.Minutes);
        return new ApsLineEntryDto
        {
            CurDate = date,
            ShiftDurationMinute = (adjust?.ShiftDuration ?? line.ShiftDuration) * 60,
            UseShiftDurationMinute = useMinutes,
            UseCapacity = used.Sum(r => r.Qty),
            UseShiftDuration = useMinutes / 60,
        };
    }

    /// <summary>
    /// 为排程明细记下一条需求数量（默认为明细数量），并保存明细。
    /// </summary>
    private async Task<ApsMiEntry> CreateNewAssMiEntryRequire(ApsMiEntry entry, int? qty = null)
    {
        // The entry is inserted or updated before the requirement row that refers to its Id.
        await Rep.Change<ApsMiEntry>().InsertOrUpdateAsync(entry);
        // Without qty, the requirement takes the entry's own quantity.
        await Rep.Change<ApsMiEntryRequire>().InsertAsync(new ApsMiEntryRequire { ApsMiEntryId = entry.Id, Qty = qty ?? entry.Qty });
        return entry;
    }

    /// <summary>
    /// The event spans the entry's whole day; total minutes are Qty × WorkingMinutes (e.g. 40 × 3 =
    /// 120), and Duration counts days from today, negative for past dates.
    /// </summary>
    private static ApsGanttResourceEvent CreateGanttResourceEvent(ApsMiEntryData item, string resourceId) => new()
    {
        Event = new ApsGanttEvent
        {
            Id = item.Id,
            ResourceId = resourceId,
            LineId = item.LineId,
            Title = item.Qty.ToString("0.####"),
            Start = item.Date,
            End = item.Date.AddDays(1).AddSeconds(-1),
            Qty = item.Qty,
            MiBillNo = item.ApsMi?.MiBillNo,
            ToTalUseMinutes = item.Qty * item.WorkingMinutes,
            WorkingMinutes = item.WorkingMinutes,
            FinishQty = item.FinishQty,
            FollowLineBillNo = item.ApsMi?.Mi?.FollowLineBillNo,
            MaterialGroupPriority = item.ApsMi?.Mi?.MaterialGroupPriority,
            JobSwitchTime = item.JobSwitchTime
        },
        Duration = (int)(item.Date - DateTime.Now.Date).TotalDays
    };
}
