/*
 * Validates a drag of one temporary production-schedule entry on the Gantt chart to a new line and
 * day, then saves the move. The dragged entry is loaded with its order and material and must stay
 * under the same order. Its timing is then checked against the order with the lowest
 * MaterialGroupPriority value in the same FollowLineBillNo group. Next, the target day's remaining
 * shift minutes must hold the quantity. If the order already has an entry on that line and day,
 * the quantity merges into it; otherwise the dragged entry is rewritten, and both paths return the
 * data the chart redraws.
 */
using Lanvirex.Core.Extension;
using Furion;

namespace Lanvirex.Application;

/// <summary>
/// 生产排程主页服务
/// </summary>
public partial class ApsIndexService : IDynamicApiController, ITransient, IPrivateDependency
{
    /// <summary>
    /// 生产排程拖拽事件
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public async Task<ApsGanttResourceEvent> GanttDrop(ApsGanttEventDropInput input)
    {
        // The navigation includes are needed later for the order's delivery time, bill numbers and
        // priority used in colouring and in the returned resource.
        var oldApsMiEntry = await Rep.Change<ApsTempMiEntry>().AsQueryable()
                            .IncludeNavCol()
                            .Includes(b => b.ApsMi)
                            .Includes(b => b.ApsMi.Material)
                            .Includes(b => b.ApsMi.Mi)
                            .FirstAsync(b => b.Id == input.ApsMiEntryId);
        if (oldApsMiEntry == null)
            throw Oops.Bah("甘特图加载有误,请刷新后再手工排程");

        // A drop may change line and date but not the order the entry belongs to.
        if (oldApsMiEntry.ApsMi.MiId != input.MiId)
            throw Oops.Bah("只能排到相同制令单下");

        // 新产线信息
        var curLineEntry = await GetApsTempLineEntryDtoInfo(input.NewLineId, input.NewDate,
                oldApsMiEntry.ApsMi.MaterialId);

        // 新产线的新物料信息
        var newMatLine = await Rep.Change<ApsMaterialLine>().AsQueryable()
                                  .IncludeNavCol()
                                  .FirstAsync(b => b.LineId == input.NewLineId
                                                   && b.MaterialId == oldApsMiEntry.ApsMi.MaterialId);

        // Collects one row per temp entry for every order sharing this order's FollowLineBillNo,
        // so an order with several daily entries appears several times; the projected Id is the
        // ApsTempMi id, not the entry id.
        var prdList = await Rep.Change<ApsTempMiEntry>().AsQueryable()
                               .LeftJoin<ApsTempMi>((t1, t2) => t1.ApsMiId == t2.Id)
                               .LeftJoin<PrdMi>((t1, t2, t3) => t2.MiId == t3.Id)
                               .Where((t1, t2, t3) => t3.FollowLineBillNo == oldApsMiEntry.ApsMi.Mi.FollowLineBillNo)
                               .Select((t1, t2, t3) => new
                               {
                                   t3.MaterialGroupPriority,
                                   t2.MiId,
                                   t2.Id
                               })
                               .ToListAsync();

        // 获取最早的数据
        var orderEntry = prdList.Where(r => r.Id != oldApsMiEntry.ApsMiId)
                                .OrderBy(r => r.MaterialGroupPriority).FirstOrDefault();


        #region 判断前一个优先级是否可以满足生产最大量切换产线值

        // With no other order in the group, the priority and switch-quantity checks are skipped
        // entirely.
        if (orderEntry != null)
        {
            // The switch quantity comes from the target line, because newMatLine was loaded for
            // NewLineId.
            var switchLineQty = newMatLine.Line.SwitchLineQty;
            // 为0 就只能排在前一个事件的后面
            if (switchLineQty == 0M)
            {
                // The chosen order has at least one entry, since it was found through the entry
                // join, so this gives its last scheduled day.
                var maxDate = await Rep.Change<ApsTempMiEntry>().AsQueryable()
                                       .Where(r => r.ApsMiId == orderEntry.Id)
                                       .MaxAsync(r => r.Date);
                // Equal dates are rejected too, so the drop must land strictly after that day.
                if (input.NewDate <= maxDate)
                    throw Oops.Bah("生产最大量切换产线值为0, 只能移动到前一优先级的日期后面");
            }
            else
            {
                // Both sums cover the window from today up to, but not including, the new date;
                // earlier entries are ignored.
                var nowDate = DateTime.Now.Date;
                // 优先级最大总数
                var allQty = await Rep.Change<ApsTempMiEntry>().AsQueryable()
                                      .Where(r => r.ApsMiId == orderEntry.Id && r.Date >= nowDate &&
                                                  r.Date < input.NewDate)
                                      .SumAsync(r => r.Qty);
                // 当前的物料编码汇总, 因为制令单可能会倒回来, 所以只能计算当前制令单除这日期的数据
                var followQty = await Rep.Change<ApsTempMiEntry>().AsQueryable()
                                         .Where(r => r.ApsMiId == oldApsMiEntry.ApsMiId
                                                     && r.Date >= nowDate
                                                     && r.Date < input.NewDate)
                                         .SumAsync(r => r.Qty);
                // Drops onto a later or equal date skip both quantity checks.
                if (oldApsMiEntry.Date > input.NewDate) // 往前移动需要判断
                {
                    // Example: the other order has 500 in the window and this order 200, leaving
                    // 300; a switch quantity of 250 passes, and an input Qty of 350 then fails the
                    // next check because 300 < 350.
                    if (allQty - followQty < switchLineQty)
                        throw Oops.Bah($"前一优先级的生产最大量切换产线值不足够, " +
                                       $"前一优先级到移动当天总数量[{allQty}], " +
                                       $"已排数量[{followQty}], " +
                                       $"生产最大量切换产线值[{switchLineQty}]");

                    // 最大产量也要同时执行
                    if (allQty - followQty < input.Qty)
                        throw Oops.Bah($"前一优先级的数量不足, " +
                                       $"前一优先级到移动当天总数量[{allQty}], " +
                                       $"已排数量[{followQty}], " +
                                       $"本次移动数量 [{input.Qty}]");
                }
            }
        }

        #endregion 判断前一个优先级是否可以满足生产最大量切换产线值


        // Minutes already used on the target line that day.
        var useShiftDurationMinute = curLineEntry.UseShiftDurationMinute;
        // 切换工时
        var useJobSwitchTime = 0M;

        // 当天数据
        var newTempEntry = await Rep.Change<ApsTempMiEntry>().AsQueryable()
                                   .LeftJoin<ApsTempMi>((t1, t2) => t1.ApsMiId == t2.Id)
                                   .Where((t1, t2) => t1.LineId == input.NewLineId && t1.Date == input.NewDate
                                                                                   && t2.MiId == input.MiId
                                                                                   && t1.Id != oldApsMiEntry.Id)
                                   .IncludeNavCol()
                                   .Includes(t1 => t1.ApsMi, apsMi => apsMi.Mi)
                                   .FirstAsync();
        // Changeover time is charged only when the day already has work and this order has no
        // entry there to merge into; an empty day or a merge adds none.
        if (useShiftDurationMinute > 0M && newTempEntry == null)
        {
            useJobSwitchTime = newMatLine.Material.JobSwitchTime;
            // The changeover minutes count against capacity before the quantity limit is computed.
            useShiftDurationMinute += newMatLine.Material.JobSwitchTime;
        }

        // Despite its name this holds remaining minutes, not a quantity: shift minutes minus used
        // minutes including any changeover.
        var lastLineQty = curLineEntry.ShiftDurationMinute - useShiftDurationMinute;
        // Guards the division below against zero or negative minutes per unit.
        if (newMatLine.WorkingMinutes <= 0)
            throw Oops.Bah($"物料[{newMatLine.Material.Name}]填写工时为0");

        // Example: a 600-minute shift with 300 used and a 30-minute changeover leaves 270; at 2.5
        // minutes per unit that allows 108, so an input Qty of 120 is rejected below. No rounding
        // is applied to the quotient.
        var maxQty = lastLineQty / newMatLine.WorkingMinutes;
        if (maxQty <= 0)
            throw Oops.Bah(L.Text["产线[{0}]可排数量为0",
                newMatLine.Line.Name,
                input.Qty]);

        if (maxQty < input.Qty)
            throw Oops.Bah(L.Text["产线[{0}]不足排下数量[{1}],可排数量为[{2}]",
                newMatLine.Line.Name,
                input.Qty,
                maxQty]);

        // Whole days from today to the target date; negative when dropping onto a past day.
        var localDuration = (int)(input.NewDate - DateTime.Now.Date).TotalDays;

        // 改变之前的
        if (newTempEntry != null)
        {
            // Merge path: the dragged quantity and its minutes at the new line's rate add onto the
            // existing entry's totals.
            newTempEntry.Qty += input.Qty;
            newTempEntry.TotalWorkingMinutes +=
                input.Qty * newMatLine.WorkingMinutes;

            // An entry is marked overdue when the order's delivery time is earlier than the entry
            // date; a null delivery time compares false and gets the normal colour.
            newTempEntry.Color
                = oldApsMiEntry.ApsMi.Mi.DeliveryTime < newTempEntry.Date
                    ? TempOverColor
                    : TempColor;

            await Rep.Change<ApsTempMiEntry>().UpdateAsync(newTempEntry);
            // The update is saved before the dragged entry is deleted, so its quantity is never
            // absent from both rows.
            await Rep.Change<ApsTempMiEntry>().DeleteByIdAsync(oldApsMiEntry.Id);

            // The returned event carries the surviving entry's id and combined quantity, so the
            // chart should replace the dragged bar with it.
            return new ApsGanttResourceEvent
            {
                Resource = new ApsGanttResource
                {
                    Id = $"{input.NewLineId}|{oldApsMiEntry.ApsMi.MiId}",
                    LineId = input.NewLineId,
                    LineNumber = newMatLine.Line.Number,
                    LineName = newMatLine.Line.Name,
                    MiBillNo = oldApsMiEntry.ApsMi.Mi.BillNo,
                    MaterialId = oldApsMiEntry.ApsMi.MaterialId,
                    MaterialNumber = newMatLine.Material.Number,
                    MaterialName = newMatLine.Material.Name,
                    Qty = oldApsMiEntry.ApsMi.Mi.Qty,
                    MiId = oldApsMiEntry.ApsMi.MiId,
                    DeliveryTime = oldApsMiEntry.ApsMi.Mi.DeliveryTime?.ToString("yyyy-MM-dd"),
                    FollowLineBillNo = oldApsMiEntry.ApsMi.Mi.FollowLineBillNo,
                    MaterialGroupPriority = oldApsMiEntry.ApsMi.Mi.MaterialGroupPriority
                },
                Event = new ApsGanttEvent
                {
                    Id = newTempEntry.Id,
                    ResourceId = $"{input.NewLineId}|{input.MiId}",
                    Title = $"{newTempEntry.Qty:0.####}",
                    Start = curLineEntry.CurDate,
                    End = curLineEntry.CurDate.AddDays(1).AddSeconds(-1),
                    Qty = newTempEntry.Qty,
                    ToTalUseMinutes = newTempEntry.Qty * newTempEntry.WorkingMinutes,
                    MiBillNo = newTempEntry.ApsMi.MiBillNo,
                    LineId = newTempEntry.LineId,
                    WorkingMinutes = newTempEntry.WorkingMinutes,
                    Color = newTempEntry.Color,
                    FinishQty = newTempEntry.FinishQty,
                    FollowLineBillNo = newTempEntry.ApsMi.Mi.FollowLineBillNo,
                    MaterialGroupPriority = newTempEntry.ApsMi.Mi.MaterialGroupPriority,
                    JobSwitchTime = newTempEntry.JobSwitchTime
                },
                Duration = localDuration
            };
        }

        // 改变当前选中的
        oldApsMiEntry.LineId = newMatLine.LineId;
        // The date is taken from the line DTO rather than straight from input.NewDate.
        oldApsMiEntry.Date = curLineEntry.CurDate;
        // Zero unless a changeover was charged above.
        oldApsMiEntry.JobSwitchTime = useJobSwitchTime;

        var totalUseMinutes = input.Qty * newMatLine.WorkingMinutes;
        useShiftDurationMinute += totalUseMinutes;

        // Qty is replaced, not added, so the entry holds exactly the dropped quantity.
        oldApsMiEntry.Qty = input.Qty;
        // The per-unit minutes are taken from the target line, since the rate can differ between
        // lines.
        oldApsMiEntry.WorkingMinutes = newMatLine.WorkingMinutes;
        oldApsMiEntry.TotalWorkingMinutes = totalUseMinutes;


        // Keeps the DTO's used minutes equal to prior use plus changeover plus this entry's
        // minutes.
        curLineEntry.UseShiftDurationMinute = useShiftDurationMinute;

        // Same overdue rule as the merge path, checked against the new date.
        oldApsMiEntry.Color
            = oldApsMiEntry.ApsMi.Mi.DeliveryTime < oldApsMiEntry.Date
                ? TempOverColor
                : TempColor;

        await Rep.Change<ApsTempMiEntry>().UpdateAsync(oldApsMiEntry);

        // End is one second before the next midnight, so the bar spans the whole target day; the
        // resource id joins line and order as "lineId|miId".
        return new ApsGanttResourceEvent
        {
            Resource = new ApsGanttResource
            {
                Id = $"{input.NewLineId}|{oldApsMiEntry.ApsMi.MiId}",
                LineId = input.NewLineId,
                LineNumber = newMatLine.Line.Number,
                LineName = newMatLine.Line.Name,
                MiBillNo = oldApsMiEntry.ApsMi.Mi.BillNo,
                MaterialId = oldApsMiEntry.ApsMi.MaterialId,
                MaterialNumber = newMatLine.Material.Number,
                MaterialName = newMatLine.Material.Name,
                Qty = oldApsMiEntry.ApsMi.Mi.Qty,
                MiId = oldApsMiEntry.ApsMi.MiId,
                DeliveryTime = oldApsMiEntry.ApsMi.Mi.DeliveryTime?.ToString("yyyy-MM-dd"),
                FollowLineBillNo = oldApsMiEntry.ApsMi.Mi.FollowLineBillNo,
                MaterialGroupPriority = oldApsMiEntry.ApsMi.Mi.MaterialGroupPriority
            },
            Event = new ApsGanttEvent
            {
                Id = oldApsMiEntry.Id,
                ResourceId = $"{input.NewLineId}|{input.MiId}",
                Title = $"{input.Qty:0.####}",
                Start = curLineEntry.CurDate,
                End = curLineEntry.CurDate.AddDays(1).AddSeconds(-1),
                Qty = input.Qty,
                ToTalUseMinutes = oldApsMiEntry.Qty * oldApsMiEntry.WorkingMinutes,
                MiBillNo = oldApsMiEntry.ApsMi.MiBillNo,
                LineId = oldApsMiEntry.LineId,
                WorkingMinutes = oldApsMiEntry.WorkingMinutes,
                Color = oldApsMiEntry.Color,
                FinishQty = oldApsMiEntry.FinishQty,
                FollowLineBillNo = oldApsMiEntry.ApsMi.Mi.FollowLineBillNo,
                MaterialGroupPriority = oldApsMiEntry.ApsMi.Mi.MaterialGroupPriority,
                JobSwitchTime = oldApsMiEntry.JobSwitchTime
            },
            Duration = localDuration
        };
    }
}
