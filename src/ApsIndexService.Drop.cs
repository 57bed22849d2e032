/*
 * Handles a manual drag-and-drop on the production Gantt chart: one scheduled day entry of a
 * production order is moved to another line and date. The entry is loaded with its order, then
 * checked against an earlier-priority order that shares its FollowLineBillNo. Those checks use
 * either the temp or the live schedule tables, depending on input.IsTemp. Next, the target line's
 * free shift minutes for that date decide how much can fit. Finally the quantity is merged into an
 * existing entry of the same order on that line and day, or else the moved entry itself is
 * rewritten; a Gantt resource/event pair for the result is returned.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Newtonsoft.Json;
using SqlSugar;
using System.Collections.Concurrent;

namespace Lanvirex.Application
{
    public partial class ApsIndexService : ITransient, IDynamicApiController
    {
        /// <summary>
        /// 甘特图-手动调整
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<ApsGanttResourceEvent> Drop(ApsGanttEventDropInput input)
        {
            #region 是否能够移动到相同的制令单下

            // The navigation includes load ApsMi and its PrdMi (Mi). Their MiId, MaterialId,
            // FollowLineBillNo and MaterialGroupPriority drive every later check and the returned
            // Gantt data.
            var oldApsMiEntry = await Rep.Change<ApsMiEntry>().AsQueryable()
                .IncludeNavCol()
                .Includes(r => r.ApsMi)
                .Includes(r => r.ApsMi.Mi)
                .FirstAsync(r => r.Id == input.ApsMiEntryId);
            if (oldApsMiEntry == null)
            {
                throw Oops.Bah("甘特图加载有误,请刷新后再手工排程");
            }
            // Moves are allowed only within one production order. Because of this, input.MiId can
            // later stand in for the entry's own MiId when ResourceId is built.
            if (oldApsMiEntry.ApsMi.MiId != input.MiId)
            {
                throw Oops.Bah("只能排到相同制令单下");
            }
            #endregion

            // Capacity snapshot of the target line on the target date for this material. Its
            // CurDate becomes the entry's new date and the event's start.
            var apsLineEntryDto = await GetApsLineEntryDtoInfo(input.NewLineId, input.NewDate, oldApsMiEntry.ApsMi.MaterialId);
            // Despite its name, this is the material-line row for the target line. Its
            // WorkingMinutes, SwitchLineQty, line name and material data all describe where the
            // entry is going.
            var oldMaterialLine = await Rep.Change<ApsMaterialLine>().AsQueryable()
                .IncludeNavCol()
                .FirstAsync(r => r.LineId == input.NewLineId && r.MaterialId == oldApsMiEntry.ApsMi.MaterialId);

            #region 生产最大量切换产线验证
            // Both branches apply the same rule; IsTemp only selects the ApsTempMiEntry/ApsTempMi
            // tables instead of ApsMiEntry/ApsMi.
            if (input.IsTemp)
            {
                // One row is loaded per schedule entry of any order in the same follow-line group,
                // and the lower-MaterialGroupPriority filter runs in memory. Ascending order means
                // the smallest priority value wins: with priorities 1, 2 and 3 and the moved order
                // at 3, the order at 1 is picked. Its Id is the plan id used below.
                var orderEntry = (await Rep.Change<ApsTempMiEntry>().AsQueryable()
                    .LeftJoin<ApsTempMi>((t1, t2) => t1.ApsMiId == t2.Id)
                    .LeftJoin<PrdMi>((t1, t2, t3) => t2.MiId == t3.Id)
                    .Where((t1, t2, t3) => t3.FollowLineBillNo == oldApsMiEntry.ApsMi.Mi.FollowLineBillNo)
                    .Select((t1, t2, t3) => new
                    {
                        t3.MaterialGroupPriority,
                        t2.MiId,
                        t2.Id
                    })
                    .ToListAsync())
                    .Where(r => r.MaterialGroupPriority < oldApsMiEntry.ApsMi.Mi.MaterialGroupPriority)
                    .OrderBy(r => r.MaterialGroupPriority)
                    .FirstOrDefault();

                // When no lower-priority order exists in the group, any date passes this check.
                if (orderEntry != null)
                {
                    var switchLineQty = oldMaterialLine.Line.SwitchLineQty;
                    // A zero SwitchLineQty means the target line may not overlap the earlier order
                    // at all: the new date must fall strictly after that order's last scheduled
                    // day.
                    if (switchLineQty == 0)
                    {
                        var maxDate = await Rep.Change<ApsTempMiEntry>().AsQueryable()
                            .Where(r => r.ApsMiId == orderEntry.Id)
                            .MaxAsync(r => r.Date);
                        if (input.NewDate <= maxDate)
                            throw Oops.Bah("生产最大量切换产线值为0, 只能移动到前一优先级的日期后面");
                    }
                    else
                    {
                        // Both sums cover the window from today's date up to, but not including,
                        // the new date.
                        var nowDate = DateTime.Now.Date;
                        var qty = await Rep.Change<ApsTempMiEntry>().AsQueryable()
                            .Where(r => r.ApsMiId == orderEntry.Id && r.Date >= nowDate && r.Date < input.NewDate)
                            .SumAsync(r => r.Qty);

                        // Quantity already scheduled in the same window for the moved entry's own
                        // plan, keyed by oldApsMiEntry.ApsMiId.
                        var oldQty = await Rep.Change<ApsTempMiEntry>().AsQueryable()
                            .Where(r => r.ApsMiId == oldApsMiEntry.ApsMiId && r.Date >= nowDate && r.Date < input.NewDate)
                            .SumAsync(r => r.Qty);

                        // Only moves to an earlier date are checked; moving later skips both
                        // limits. The margin is qty - oldQty. For example, qty 500 and oldQty 200
                        // give 300, which fails when SwitchLineQty is 400. With SwitchLineQty 100,
                        // it fails only if input.Qty exceeds 300.
                        if (oldApsMiEntry.Date > input.NewDate)
                        {
                            if (qty - oldQty < switchLineQty)
                            {
                                throw Oops.Bah($"前一优先级的生产最大量切换产线值不足够, 前一优先级到移动当天总数量[{qty}], 已排数量[{oldQty}], 生产最大量切换产线值[{switchLineQty}]");
                            }
                            else if (qty - oldQty < input.Qty)
                            {
                                throw Oops.Bah($"前一优先级的数量不足, 前一优先级到移动当天总数量[{qty}], 已排数量[{oldQty}], 本次移动数量 [{input.Qty}]");
                            }
                        }
                    }
                }
            }
            else
            {
                // Same lookup and checks as the temp branch, but on the live schedule tables; here
                // orderEntry.Id is an ApsMi id.
                var orderEntry = (await Rep.Change<ApsMiEntry>().AsQueryable()
                    .LeftJoin<ApsMi>((t1, t2) => t1.ApsMiId == t2.Id)
                    .LeftJoin<PrdMi>((t1, t2, t3) => t2.MiId == t3.Id)
                    .Where((t1, t2, t3) => t3.FollowLineBillNo == oldApsMiEntry.ApsMi.Mi.FollowLineBillNo)
                    .Select((t1, t2, t3) => new
                    {
                        t3.MaterialGroupPriority,
                        t2.MiId,
                        t2.Id
                    })
                    .ToListAsync())
                    .Where(r => r.MaterialGroupPriority < oldApsMiEntry.ApsMi.Mi.MaterialGroupPriority)
                    .OrderBy(r => r.MaterialGroupPriority)
                    .FirstOrDefault();

                if (orderEntry != null)
                {
                    var switchLineQty = oldMaterialLine.Line.SwitchLineQty;
                    if (switchLineQty == 0)
                    {
                        var maxDate = await Rep.Change<ApsMiEntry>().AsQueryable()
                            .Where(r => r.ApsMiId == orderEntry.Id)
                            .MaxAsync(r => r.Date);
                        if (input.NewDate <= maxDate)
                            throw Oops.Bah("生产最大量切换产线值为0, 只能移动到前一优先级的日期后面");
                    }
                    else
                    {
                        var nowDate = DateTime.Now.Date;
                        var qty = await Rep.Change<ApsMiEntry>().AsQueryable()
                            .Where(r => r.ApsMiId == orderEntry.Id && r.Date >= nowDate && r.Date < input.NewDate)
                            .SumAsync(r => r.Qty);

                        var oldQty = await Rep.Change<ApsMiEntry>().AsQueryable()
                            .Where(r => r.ApsMiId == oldApsMiEntry.ApsMiId && r.Date >= nowDate && r.Date < input.NewDate)
                            .SumAsync(r => r.Qty);

                        if (oldApsMiEntry.Date > input.NewDate)
                        {
                            if (qty - oldQty < switchLineQty)
                            {
                                throw Oops.Bah($"前一优先级的生产最大量切换产线值不足够, 前一优先级到移动当天总数量[{qty}], 已排数量[{oldQty}], 生产最大量切换产线值[{switchLineQty}]");
                            }
                            else if (qty - oldQty < input.Qty)
                            {
                                throw Oops.Bah($"前一优先级的数量不足, 前一优先级到移动当天总数量[{qty}], 已排数量[{oldQty}], 本次移动数量 [{input.Qty}]");
                            }
                        }
                    }
                }
            }
            #endregion

            #region 计算工序生产工时（耗时）
            // This is a Mapster copy, so the capacity figures can be adjusted below without
            // touching apsLineEntryDto until they are copied back in the non-merge branch.
            var material = apsLineEntryDto.Adapt<ApsLineEntryDto>();
            decimal jobSwitchTime = 0;

            // Looks for another entry of the same order already on the target line and date,
            // excluding the moved entry itself. If one is found, the move becomes a merge into it.
            var miEntry = await Rep.Change<ApsMiEntry>().AsQueryable().LeftJoin<ApsMi>((t1, t2) => t1.ApsMiId == t2.Id).Where((t1, t2) => t1.LineId == input.NewLineId && t1.Date == input.NewDate && t2.MiId == input.MiId && t1.Id != input.ApsMiEntryId).IncludeNavCol().Includes(t1 => t1.ApsMi, mi => mi.Mi).FirstAsync();
            // Job switch time is charged only when the line already has work that day and this
            // order does not yet run there. The first job on an empty day, and a merge, cost
            // nothing extra.
            if (material.UseShiftDurationMinute > 0 && miEntry == null)
            {
                jobSwitchTime = oldMaterialLine.Material.JobSwitchTime;
                material.UseShiftDurationMinute += oldMaterialLine.Material.JobSwitchTime;
            }

            // Free minutes left on the shift after existing use and any switch time. This is
            // negative if the line is already overbooked, and the check below then rejects the
            // move.
            var shiftDurationMinute2 = material.ShiftDurationMinute - material.UseShiftDurationMinute;
            // Checking WorkingMinutes here keeps the next step from dividing by zero.
            if (oldMaterialLine.WorkingMinutes <= 0)
                throw Oops.Bah($"物料[{oldMaterialLine.Material.Name}]填写工时为0");
            // Units that fit in the free minutes. For example, 480 shift minutes with 300 used and
            // 30 of switch time leave 150 free; at 2 minutes per unit that is 75 units, so moving
            // 80 fails the check below.
            var schedulableQty = shiftDurationMinute2 / oldMaterialLine.WorkingMinutes;
            if (schedulableQty <= 0)
                throw Oops.Bah(L.Text["产线[{0}]可排数量为0", oldMaterialLine.Line.Name, input.Qty]);
            var schedulableQty2 = input.Qty;
            if (schedulableQty < schedulableQty2)
                throw Oops.Bah(L.Text["产线[{0}]不足排下数量[{1}],可排数量为[{2}]", oldMaterialLine.Line.Name, input.Qty, schedulableQty]);
            // Whole days between today and the new date; this is negative when the new date lies
            // in the past.
            var duration = (int)(input.NewDate - DateTime.Now.Date).TotalDays;
            #endregion

            #region 更总工单数据库

            //新的产线存在当日的数据
            if (miEntry != null)
            {
                // The merge adds the moved quantity and its minutes to the existing entry, then
                // deletes the whole moved entry whatever quantity it held. Only input.Qty
                // survives.
                miEntry.Qty += schedulableQty2;
                miEntry.TotalWorkingMinutes += schedulableQty2 * oldMaterialLine.WorkingMinutes;
                await Rep.Change<ApsMiEntry>().UpdateAsync(miEntry);
                await Rep.Change<ApsMiEntry>().DeleteByIdAsync(oldApsMiEntry.Id);

                // The event describes the merged entry, so Title, Qty and ToTalUseMinutes show the
                // combined total rather than input.Qty. End is the last second of CurDate's day,
                // and Resource.Qty is the order's total quantity from PrdMi.
                return new ApsGanttResourceEvent()
                {
                    Resource = new ApsGanttResource
                    {
                        Id = $"{input.NewLineId}|{oldApsMiEntry.ApsMi.MiId}",
                        LineId = input.NewLineId,
                        LineNumber = oldMaterialLine.Line.Number,
                        LineName = oldMaterialLine.Line.Name,
                        MiBillNo = oldApsMiEntry.ApsMi.Mi.BillNo,
                        MaterialId = oldApsMiEntry.ApsMi.MaterialId,
                        MaterialNumber = oldMaterialLine.Material.Number,
                        MaterialName = oldMaterialLine.Material.Name,
                        Qty = oldApsMiEntry.ApsMi.Mi.Qty,
                        MiId = oldApsMiEntry.ApsMi.MiId,
                        DeliveryTime = oldApsMiEntry.ApsMi.Mi.DeliveryTime?.ToString("yyyy-MM-dd"),
                        FollowLineBillNo = oldApsMiEntry.ApsMi.Mi.FollowLineBillNo,
                        MaterialGroupPriority = oldApsMiEntry.ApsMi.Mi.MaterialGroupPriority
                    },
                    Event = new ApsGanttEvent()
                    {
                        Id = miEntry.Id,
                        ResourceId = $"{input.NewLineId}|{input.MiId}",
                        Title = $"{miEntry.Qty:0.####}",
                        Start = apsLineEntryDto.CurDate,
                        End = apsLineEntryDto.CurDate.AddDays(1).AddSeconds(-1),
                        Qty = miEntry.Qty,
                        ToTalUseMinutes = miEntry.Qty * miEntry.WorkingMinutes,
                        MiBillNo = miEntry.ApsMi.MiBillNo,
                        LineId = miEntry.LineId,
                        WorkingMinutes = miEntry.WorkingMinutes,
                        FinishQty = miEntry.FinishQty,
                        FollowLineBillNo = miEntry.ApsMi.Mi.FollowLineBillNo,
                        MaterialGroupPriority = miEntry.ApsMi.Mi.MaterialGroupPriority,
                        JobSwitchTime = miEntry.JobSwitchTime
                    },
                    Duration = duration
                };
            }
            else
            {
                // With no merge target, the moved entry itself is re-pointed to the target line
                // and CurDate. Its quantity is replaced by input.Qty, and its minutes are
                // recomputed from the target line's WorkingMinutes.
                oldApsMiEntry.LineId = oldMaterialLine.LineId;
                oldApsMiEntry.Date = apsLineEntryDto.CurDate;
                oldApsMiEntry.JobSwitchTime = jobSwitchTime;
                var oldTotalWorkingMinutes = schedulableQty2 * oldMaterialLine.WorkingMinutes;
                material.UseShiftDurationMinute += oldTotalWorkingMinutes;
                oldApsMiEntry.Qty = schedulableQty2;
                oldApsMiEntry.WorkingMinutes = oldMaterialLine.WorkingMinutes;
                oldApsMiEntry.TotalWorkingMinutes = oldTotalWorkingMinutes;

                // Writes the usage accumulated on the copy back onto apsLineEntryDto, including
                // the switch time and this entry's minutes.
                apsLineEntryDto.UseShiftDurationMinute = material.UseShiftDurationMinute;
                apsLineEntryDto.UseCapacity = material.UseCapacity;
                apsLineEntryDto.UseShiftDuration = material.UseShiftDuration;

                await Rep.Change<ApsMiEntry>().UpdateAsync(oldApsMiEntry);

                // Resource Id and event ResourceId both take the "lineId|miId" form. They match
                // because MiId was checked equal to input.MiId at the start.
                return new ApsGanttResourceEvent()
                {
                    Resource = new ApsGanttResource
                    {
                        Id = $"{input.NewLineId}|{oldApsMiEntry.ApsMi.MiId}",
                        LineId = input.NewLineId,
                        LineNumber = oldMaterialLine.Line.Number,
                        LineName = oldMaterialLine.Line.Name,
                        MiBillNo = oldApsMiEntry.ApsMi.Mi.BillNo,
                        MaterialId = oldApsMiEntry.ApsMi.MaterialId,
                        MaterialNumber = oldMaterialLine.Material.Number,
                        MaterialName = oldMaterialLine.Material.Name,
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
                        Title = $"{input.Qty:0.####}",
                        Start = apsLineEntryDto.CurDate,
                        End = apsLineEntryDto.CurDate.AddDays(1).AddSeconds(-1),
                        Qty = input.Qty,
                        ToTalUseMinutes = oldApsMiEntry.Qty * oldApsMiEntry.WorkingMinutes,
                        MiBillNo = oldApsMiEntry.ApsMi.MiBillNo,
                        LineId = oldApsMiEntry.LineId,
                        WorkingMinutes = oldApsMiEntry.WorkingMinutes,
                        FinishQty = oldApsMiEntry.FinishQty,
                        FollowLineBillNo = oldApsMiEntry.ApsMi.Mi.FollowLineBillNo,
                        MaterialGroupPriority = oldApsMiEntry.ApsMi.Mi.MaterialGroupPriority,
                        JobSwitchTime = oldApsMiEntry.JobSwitchTime
                    },
                    Duration = duration
                };
            }
            #endregion
        }

    }
}
