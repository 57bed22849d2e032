/*
 * Inserts one production order into an existing line schedule, then re-plans the work it
 * displaces. InsertSchedule first removes that line's entries from the insert date onward. It
 * schedules the new order into the freed days, then either re-schedules the removed work after it
 * or puts that work back unchanged. LineToDateOrderSchedule walks a line's days and calls
 * SetApiMiEntry for each usable day; each call takes capacity from the shared day DTO and lowers
 * the order's CalcQty until it reaches zero. OverDateSchedule extends this into later date
 * windows, and ValidateMi checks the inputs before anything is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Application
{

    /// <summary>
    /// 生产排程服务
    /// </summary>
    public partial class ApsIndexService : IDynamicApiController, ITransient
    {
        #region 完整排程
        /// <summary>
        /// 插入排程
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("insertSchedule")]
        [UnitOfWork]
        public async Task<object> InsertSchedule(ApsIndexInsertScheduleInput input)
        {
            var apsSetting = await GetApsSetting();

            await ValidateMi(apsSetting, new List<long>() { input.MiId });


            // Loads every entry on the target line dated on or after the insert date, for any
            // order. ApsMi is included because LineReSchedule later groups these entries by
            // ApsMi.MiId.
            var oldApsMiEntries = await Rep.Change<ApsMiEntry>().AsQueryable().Includes(r => r.ApsMi).Where(r => r.Date >= input.InsertDate
                                && r.LineId == input.LineId).ToListAsync();
            if (oldApsMiEntries.Count > 0)
            {
                // Clears the days from the insert date onward so the new order is scheduled into
                // empty capacity.
                await  Rep.Change<ApsMiEntry>().DeleteByIdsAsync(oldApsMiEntries.Select(r=>(object)(r.Id)).ToArray());
            }

                
            
            var insertOrders = await QueryMiPriority(apsSetting, new List<long>() { input.MiId }, false);

            var insertSaveApsMis = await GetScheduleApsMi(insertOrders, new List<long>() { input.MiId });

            // Restricts scheduling to the one requested line, starting at the insert date.
            await Schedule(insertOrders, insertSaveApsMis, apsSetting, input.InsertDate, appointLineIds:new List<long>() { input.LineId }, isException:true);
            insertSaveApsMis.ForEach(r=>r.Status=ApsMiStatus.预安排);
            insertSaveApsMis.ForEach(CopyMiInfo);
            await SaveApsMi(insertSaveApsMis);
            if (oldApsMiEntries.Count<=0)
            {
                return null;
            }
            
            var maxDate = insertSaveApsMis.Max(r => r.Entries.Max(x => x.Date));
            var minDate = oldApsMiEntries.Min(r => r.Date);
            // If the new order's last day reaches the first displaced day, the displaced work no
            // longer fits where it was and must be re-planned from that day. Otherwise the deleted
            // rows are inserted back unchanged.
            if (maxDate>=minDate)
            {
                
                var add= await LineReSchedule(oldApsMiEntries, apsSetting, minDate, input.LineId);
                await SaveApsMi(add);
            }
            else
            {
                await Rep.Change<ApsMiEntry>().InsertRangeAsync(oldApsMiEntries);
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the displaced work on one line. Each affected ApsMi gets fresh entries, and
        /// each order's quantity is reset to the displaced amount. The caller saves the returned
        /// ApsMi list.
        /// </summary>
        private async Task<List<ApsMi>> LineReSchedule(List<ApsMiEntry> oldApsMiEntries, ApsSetting apsSetting, DateTime startDate, long lineId)
        {
            var oldApsMiIds = oldApsMiEntries.Select(x => x.ApsMiId).ToList().Distinct();
            var oldApsMis= await Rep.Change<ApsMi>().AsQueryable().Where(r=> oldApsMiIds.Contains(r.Id)).ToListAsync();

            oldApsMis.ForEach(r =>
            {
                // The ApsMi rows are loaded without entries, so an empty list is set before
                // Schedule adds new entries to it.
                r.Entries = new List<ApsMiEntry>();
            });
            var miIds = oldApsMis.Select(r => r.MiId).Distinct().ToList();
            var orders = await this.QueryMiPriority(apsSetting, miIds, false);
            foreach (var order in orders)
            {
                // The quantity comes only from the deleted entries. For example, if 300 and 200
                // were removed for one MiId, only 500 is re-planned, not the order's full amount.
                order.Qty = oldApsMiEntries.Where(r=>r.ApsMi.MiId==order.MiId).Sum(r=>r.Qty);
                order.CalcQty = order.Qty;
            }

            await Schedule(orders, oldApsMis, apsSetting, startDate, isException:false, appointLineIds:new List<long>() { lineId },isTempRe:true);
            
            return oldApsMis;
        }

        /// <summary>
        /// Places an order's leftover quantity on one line, one window at a time. Each window is
        /// OverDays long and starts the day after beginDate, and the method calls itself with the
        /// next window until nothing is left.
        /// </summary>
        private async Task OverDateSchedule(ApsMiOrderDto order, DateTime beginDate, List<ApsLineDto> lineDtos, long lineId, ApsMi saveApiMi, ApsSetting apsSetting, DateTime workTimeMaxDate, DateTime levelMaxDate)
        {
            if (order.CalcQty <= 0)
            {
                return;
            }

            // Stops with an error once the window would start past the last day that has shift
            // data, so the method cannot recurse forever.
            if (workTimeMaxDate <= beginDate)
            {
                throw Oops.Bah($"排班最大日期为[{workTimeMaxDate:yyyy-MM-dd}], 预排程还有数量[{order.CalcQty}]没排下");
            }

            var apsTempLineDto = await GetApsLineDtos(order, beginDate.AddDays(1), beginDate.AddDays(OverDays + 1), lineDtos, new List<long>() { lineId }, true);

            // Lists the distinct dates in the window that have work-time records; only these days
            // can take quantity.
            var workTimes = await Rep.Change<ApsWorkTime>().AsQueryable()
                .Where(r => r.CurDate >= beginDate.AddDays(1) && r.CurDate <= beginDate.AddDays(OverDays + 1))
                .GroupBy(r => r.CurDate)
                .Select(r => r.CurDate)
                .ToListAsync();

            if (apsTempLineDto.Count <= 0)
            {
                return;
            }

            var apsMaterialLine = apsTempLineDto[0];
            var lineDto = lineDtos.FirstOrDefault(r => r.LineId == apsMaterialLine.LineId);
            if (lineDto == null)
            {
                return;
            }

            // Works on a mapped copy of the matching line DTO, so the caller's lineDtos are not
            // changed by this pass.
            var calcLineDto = lineDto.Adapt<ApsLineDto>();
            var summary = LineToDateOrderSchedule(new ApsLineToDateOrderSchduleInput()
            {
                CalcLineDto = calcLineDto,
                Order = order,
                ApsMaterialLine = apsMaterialLine,
                SaveApiMi = saveApiMi,
                ApsSetting = apsSetting,
                WorkTimes = workTimes,
                IsDesc = false,
                IsTemp = true,
                StartDate = levelMaxDate
            });
            saveApiMi.Entries.AddRange(summary.ApsMiEntries);

            if (order.CalcQty > 0)
            {
                // With OverDays 7 and beginDate at day D, this call covered D+1 to D+8. The next
                // call covers D+9 to D+16.
                await OverDateSchedule(order, beginDate.AddDays(OverDays + 1), lineDtos, lineId, saveApiMi, apsSetting, workTimeMaxDate, levelMaxDate);
            }
        }

        /// <summary>
        /// Fills one line's days in date order, ascending or descending as IsDesc says, until the
        /// order's CalcQty reaches zero. It returns the new entries and whether every day it used
        /// qualifies.
        /// </summary>
        private ApsLineToDateSummaryDto LineToDateOrderSchedule(ApsLineToDateOrderSchduleInput input)
        {
            var lineToDates = new List<ApsLineToDateDto>();
            var lineEntries = input.IsDesc
                ? input.CalcLineDto.Entries.OrderByDescending(e => e.CurDate).ToList()
                : input.CalcLineDto.Entries.OrderBy(e => e.CurDate).ToList();

            var freezeDates = new List<DateTime>();
            if (lineEntries.Count > 0)
            {
                var beginDate = lineEntries.Min(r => r.CurDate);
                var endDate = lineEntries.Max(r => r.CurDate);
                // Dates with a freeze record where IsForbid is false are skipped below.
                freezeDates = Rep.Change<ApsLineDateFreeze>().AsQueryable()
                    .Where(r => r.LineId == input.CalcLineDto.LineId && r.IsForbid == false && r.Date >= beginDate && r.Date <= endDate)
                    .Select(r => r.Date)
                    .ToList();
            }

            foreach (var apsLineEntryDto in lineEntries)
            {
                if (input.Order.CalcQty <= 0)
                {
                    break;
                }

                if (!input.WorkTimes.Contains(apsLineEntryDto.CurDate) || freezeDates.Contains(apsLineEntryDto.CurDate))
                {
                    continue;
                }

                // Days earlier than today plus StartScheduleDays are never scheduled.
                var startScheduleDate = DateTime.Now.Date.AddDays(input.ApsSetting.StartScheduleDays);
                if (apsLineEntryDto.CurDate < startScheduleDate)
                {
                    continue;
                }

                // Zero means no extra cap on the day's quantity. A positive value limits how far
                // this material group may run ahead of the group that comes before it.
                var maxQty = 0;
                if (input.StartDate.HasValue)
                {
                    // When the line has no SwitchLineQty, StartDate is a plain lower bound on the
                    // days used.
                    if (input.ApsMaterialLine.Line.SwitchLineQty == 0)
                    {
                        if (apsLineEntryDto.CurDate < input.StartDate)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        //同跟线单号中优先级更高的物料组排程明细
                        var priorEntries = input.SaveApsMis.Adapt<List<ApsMi>>()
                            .SelectMany(saveApsMi =>
                            {
                                foreach (var entry in saveApsMi.Entries)
                                {
                                    entry.ApsMi = saveApsMi;
                                }
                                return saveApsMi.Entries;
                            })
                            .Where(r => r.ApsMi.Mi.FollowLineBillNo == input.Order.FollowLineBillNo
                                        && r.ApsMi.Mi.MaterialGroupPriority > input.Order.MaterialGroupPriority)
                            .GroupBy(r => r.ApsMi.Mi.MaterialGroupPriority)
                            .OrderBy(g => g.Key)
                            .FirstOrDefault()?.ToList() ?? new List<ApsMiEntry>();

                        if (priorEntries.Count <= 0)
                        {
                            if (apsLineEntryDto.CurDate < input.StartDate)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            var switchLineQty = input.ApsMaterialLine.Line.SwitchLineQty;
                            // priorQty is what the prior group has placed before this day, and
                            // sameQty is what this group has already placed. For example, with
                            // priorQty 500, sameQty 300 and SwitchLineQty 100, the lead of 200 is
                            // at least 100. So this day may come before StartDate, and its
                            // quantity is capped at 200.
                            var priorQty = priorEntries.Where(r => r.Date < apsLineEntryDto.CurDate).Sum(r => r.Qty);
                            var sameQty = input.SaveApiMi.Entries
                                .Where(r => r.ApsMi.Mi.FollowLineBillNo == input.Order.FollowLineBillNo
                                            && r.ApsMi.Mi.MaterialGroupPriority == input.Order.MaterialGroupPriority
                                            && r.Date < apsLineEntryDto.CurDate)
                                .Sum(r => r.Qty);

                            // If the lead is smaller than SwitchLineQty, the normal StartDate
                            // lower bound applies.
                            if (switchLineQty > priorQty - sameQty)
                            {
                                if (apsLineEntryDto.CurDate < input.StartDate)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                maxQty = priorQty - sameQty;
                            }
                        }
                    }
                }

                // Outside temporary scheduling, only days up to EarlyDays before the delivery date
                // are used.
                if (!input.IsTemp && input.Order.DeliveryTime.Date.AddDays(-input.ApsSetting.EarlyDays) < apsLineEntryDto.CurDate)
                {
                    continue;
                }

                // Math.Min keeps a zero cap at zero, which SetApiMiEntry treats as uncapped.
                var lineToDate = SetApiMiEntry(apsLineEntryDto, input.Order, input.ApsMaterialLine, input.SaveApiMi, Math.Min(maxQty, (int)input.Order.CalcQty));
                if (lineToDate != null)
                {
                    lineToDates.Add(lineToDate);
                }
            }

            // IsQualify is true when no day was used.
            return new ApsLineToDateSummaryDto()
            {
                IsQualify = lineToDates.All(r => r.IsQualify),
                ApsMiEntries = lineToDates.Select(r => r.ApsMiEntry).ToList()
            };
        }

        /// <summary>
        /// Places as much of the order as fits in one line day. It writes the used minutes back
        /// onto apsLineEntryDto, so later orders see less free time. It returns null and changes
        /// nothing when not even one unit fits.
        /// </summary>
        private ApsLineToDateDto SetApiMiEntry(ApsLineEntryDto apsLineEntryDto, ApsMiOrderDto order, ApsMaterialLine apsMaterialLine, ApsMi saveApiMi, int maxQty)
        {
            var remainQty = (int)order.CalcQty;
            if (maxQty > 0 && maxQty < remainQty)
            {
                remainQty = maxQty;
            }

            var lineEntry = apsLineEntryDto.Adapt<ApsLineEntryDto>();
            decimal jobSwitchTime = 0;
            // A changeover time is charged only when the day already has work on it.
            if (lineEntry.UseShiftDurationMinute > 0)
            {
                jobSwitchTime = apsMaterialLine.Material.JobSwitchTime;
                lineEntry.UseShiftDurationMinute += apsMaterialLine.Material.JobSwitchTime;
            }

            var freeMinutes = lineEntry.ShiftDurationMinute - lineEntry.UseShiftDurationMinute;
            if (apsMaterialLine.WorkingMinutes <= 0)
            {
                throw Oops.Bah("物料[" + apsMaterialLine.Material.Name + "]填写工时为0");
            }

            // For example, a 480-minute shift with 100 minutes used and a 20-minute switch leaves
            // 360 free minutes. At 2.5 minutes per unit, canQty is 144.
            var canQty = (int)(freeMinutes / apsMaterialLine.WorkingMinutes);
            if (canQty <= 0)
            {
                return null;
            }

            // A day qualifies if it is on or before delivery and either the line was empty that
            // day or the order had not yet been partly placed.
            var lineToDate = new ApsLineToDateDto()
            {
                IsQualify = (lineEntry.UseShiftDurationMinute == 0 || order.Qty == order.CalcQty) && lineEntry.CurDate <= order.DeliveryTime,
                ApsMiEntry = null
            };

            var apsMiEntry = new ApsMiEntry()
            {
                ApsMiId = saveApiMi.Id,
                LineId = apsMaterialLine.LineId,
                Qty = 0,
                WorkingQty = 0,
                Date = apsLineEntryDto.CurDate,
                WorkingMinutes = apsMaterialLine.WorkingMinutes,
                JobSwitchTime = apsMaterialLine.Material.JobSwitchTime
            };

            // When canQty equals remainQty, the else branch also leaves remainQty at 0.
            if (canQty > remainQty)
            {
                var totalMinutes = remainQty * apsMiEntry.WorkingMinutes;
                lineEntry.UseShiftDurationMinute += totalMinutes;
                apsMiEntry.Qty = remainQty;
                apsMiEntry.TotalWorkingMinutes = totalMinutes;
                remainQty = 0;
            }
            else
            {
                remainQty -= canQty;
                var totalMinutes = canQty * apsMiEntry.WorkingMinutes;
                lineEntry.UseShiftDurationMinute += totalMinutes;
                apsMiEntry.Qty = canQty;
                apsMiEntry.TotalWorkingMinutes = totalMinutes;
            }

            apsLineEntryDto.UseShiftDurationMinute = lineEntry.UseShiftDurationMinute;
            apsLineEntryDto.UseCapacity = lineEntry.UseCapacity;
            apsLineEntryDto.UseShiftDuration = lineEntry.UseShiftDuration;

            // With a cap, only the capped part is taken from CalcQty. For example, CalcQty 500,
            // cap 200 and canQty 150 give remainQty 50, so CalcQty becomes 500 − 200 + 50 = 350.
            order.CalcQty = maxQty <= 0 ? remainQty : order.CalcQty - maxQty + remainQty;
            // Replaces the material's switch time with the amount actually charged, which is 0 on
            // an empty day.
            apsMiEntry.JobSwitchTime = jobSwitchTime;
            lineToDate.ApsMiEntry = apsMiEntry;
            return lineToDate;
        }

        /// <summary>
        /// Fails when any selected order's material has no line binding, naming those materials. It
        /// also fails unless the setting ignores whether inventory is complete.
        /// </summary>
        private async Task ValidateMi(ApsSetting apsSetting, List<long> miIds)
        {
            var materialIds = await Rep.Change<PrdMi>().AsQueryable()
                .Where(r => miIds.Contains(r.Id))
                .Select(r => r.MaterialId)
                .ToListAsync();

            // Materials that appear in any ApsMaterialLine row count as bound; duplicate bindings
            // collapse.
            var lineMaterialIds = (await Rep.Change<ApsMaterialLine>().AsQueryable()
                    .Where(r => materialIds.Contains(r.MaterialId))
                    .ToListAsync())
                .Select(r => r.MaterialId)
                .Distinct()
                .ToList();

            var except = materialIds.Except(lineMaterialIds).ToList();
            if (except.Any())
            {
                var materialNames = await Rep.Change<BdMaterial>().AsQueryable()
                    .Where(r => except.Contains(r.Id))
                    .Select(r => r.Name)
                    .ToListAsync();
                throw Oops.Bah("物料[" + string.Join(",", materialNames) + "], 没有绑定产线");
            }

            // This check runs only after the material check has passed.
            if (apsSetting.VerifiedLimit != ApsVerifiedLimit.不考虑)
            {
                throw Oops.Bah("暂只支持不考虑库存齐套状态");
            }
        }

    }
    #endregion

}
