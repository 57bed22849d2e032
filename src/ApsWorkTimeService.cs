/*
 * Serves two kinds of working-time data through API actions: a flat list of ApsWorkTimeSetting
 * rows and date-keyed ApsWorkTime events. Setting changes return the full refreshed list by
 * calling GetWorkTimeSetting after the write. Events are stored with CurDate truncated to the
 * date. Each AddEvent call replaces whatever events already exist on the dates it touches.
 */
using Admin.NET.Core;
using Furion.DatabaseAccessor;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application
{
    [ApiDescriptionSettings("默认业务分组", Name = "ApsWorkTime", Order = 100)]
    public class ApsWorkTimeService : IDynamicApiController
    {
        private IServiceProvider ServiceProvider { get; }
        private SqlSugarRepository<ApsWorkTimeSetting> RepSetting { get; }
        private SqlSugarRepository<ApsWorkTime> RepEvent { get; }

        /// <summary>
        /// Both repositories are resolved from the provider once, at construction.
        /// </summary>
        public ApsWorkTimeService(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
            RepSetting = serviceProvider.GetService<SqlSugarRepository<ApsWorkTimeSetting>>()!;
            RepEvent = serviceProvider.GetService<SqlSugarRepository<ApsWorkTime>>()!;
        }

        [HttpPost("getSetting")]
        public async Task<List<ApsWorkTimeSetting>> GetWorkTimeSetting()
        {
            // The NOLOCK table hint reads without waiting on locks, so a read may see rows from
            // transactions that have not yet committed.
            return await RepSetting.AsQueryable()
            .With("WITH(NOLOCK) ")
                    .ToListAsync();
        }

        [HttpPost("addSetting"), UnitOfWork]
        public async Task<List<ApsWorkTimeSetting>> AddWorkTimeSetting(ApsWorkTimeSetting setting)
        {
            // The whole list is returned after the insert, so the caller can redraw without making
            // a second request.
            await RepSetting.InsertAsync(setting);
            return await GetWorkTimeSetting();
        }

        [HttpPost("deleteSetting"), UnitOfWork]
        public async Task<List<ApsWorkTimeSetting>> DeleteWorkTimeSetting(long id)
        {
            var entity = await RepSetting.GetFirstAsync(r => r.Id == id);
            await RepSetting.DeleteAsync(entity);
            return await GetWorkTimeSetting();
        }

        [HttpPost("queryEvent")]
        public async Task<List<ApsWorkTime>> QueryEvent(WorkTimeTimeRange range)
        {
            // Both bounds are inclusive. Because AddEvent stores CurDate at midnight, passing End
            // as a plain date still includes events on that day. For example, Start on the 1st and
            // End on the 7th, both at 00:00, returns events from the 1st through the 7th.
            return await RepEvent.AsQueryable().Where(r => r.CurDate >= range.Start && r.CurDate <= range.End).ToListAsync();
        }

        [HttpPost("addEvent"), UnitOfWork]
        public async Task AddEvent(List<ApsWorkTime> eventObjs)
        {
            // The time of day is dropped so that events compare by date only.
            foreach (var item in eventObjs)
                item.CurDate = item.CurDate.Date;
            // Events on the submitted dates are replaced wholesale. For example, posting one event
            // for the 5th at 14:30 stores it as the 5th and first deletes every stored event on
            // the 5th. Events that share a date within one batch are all inserted.
            var dateRange = eventObjs.Select(r => r.CurDate).Distinct().ToList();
            //先删除同一个时间重复的记录
            var oldEntity = await RepEvent.AsQueryable().Where(r => dateRange.Contains(r.CurDate)).ToListAsync();
            await RepEvent.DeleteByIdsAsync(oldEntity.Select(r => (Object)r.Id).ToArray());
            await RepEvent.InsertRangeAsync(eventObjs);
        }

        [HttpPost("deleteEvent"), UnitOfWork]
        public async Task DeleteEvent(long id)
        {
            var entity = await RepEvent.GetFirstAsync(r => r.Id == id);
            await RepEvent.DeleteAsync(entity);
        }
    }

    /// <summary>
    /// Inclusive date bounds used by QueryEvent.
    /// </summary>
    public class WorkTimeTimeRange
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }
    }
}
