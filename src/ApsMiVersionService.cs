/*
 * Takes snapshots of the current schedule records and restores them later. SaveAsync reads either
 * the ApsTempMi or the ApsMi table, keeps only records with entries dated today or later,
 * serializes them to JSON and stores the result as an ApsMiVersion row. ResetAsync reads such a
 * row back and rewrites every entry from today onward in the matching table. The IsTemp flag
 * stored on the version decides which table a restore writes to. Both actions are marked
 * UnitOfWork.
 */
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Furion.DatabaseAccessor;
using Newtonsoft.Json;
using Admin.NET.Core.Service;
using Microsoft.Extensions.DependencyInjection;
using Admin.NET.Core;
using Yitter.IdGenerator;
using SqlSugar;
using Newtonsoft.Json.Linq;
using Lanvirex.Core.Entity;
using Lanvirex.Application.Model;

namespace Lanvirex.Application
{
    [ApiDescriptionSettings("生产排程", Name = nameof(ApsMiVersionService), Order = 100)]
    public class ApsMiVersionService : LanvirexBaseService<ApsMiVersion>
    {
        public ApsMiVersionService(IServiceProvider serviceProvider, SqlSugarRepository<ApsMiVersion> rep) : base(serviceProvider, rep)
        {

        }

        /// <summary>
        /// Default search inputs for the version list are a substring match on Version and a date
        /// range on CreateTime.
        /// </summary>
        protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            return new List<LiteSearchColumn> {
                new() { FieldName = nameof(ApsMiVersion.Version), Op=DataQueryOp.Like, InputCtrl=InputCtrlType.Input },
                new() { FieldName = nameof(ApsMiVersion.CreateTime), Op=DataQueryOp.Between, InputCtrl=InputCtrlType.DateRange }
            };
        }

        /// <summary>
        /// Default columns shown for each saved version.
        /// </summary>
        protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            return new List<string> {
                nameof(ApsMiVersion.Version),
                nameof(ApsMiVersion.IsTemp),
                nameof(ApsMiVersion.CreateTime),
                nameof(ApsMiVersion.CreateUserName)
            };
        }

        [HttpPost("save"), UnitOfWork]
        public virtual async Task<long> SaveAsync(ApsMiVersionSaveInput input)
        {
            // A Version label is required, and the snapshot query runs only after this check
            // passes.
            if (string.IsNullOrEmpty(input.Version))
                throw Oops.Bah("版本不能为空");
            // The cut-off is midnight of the local date, so entries dated earlier today still
            // count as current.
            var nowDate = DateTime.Now.Date;
            string mi = "";
            if (input.IsTemp)
            {
                // Includes loads only entries on or after the cut-off, and the Where drops records
                // that have none. For example, a record with entries for yesterday and tomorrow is
                // saved with just tomorrow's entry.
                var miObj = await Rep.Change<ApsTempMi>().AsQueryable()
                .Includes(t1 => t1.Entries.Where(t2 => t2.Date >= nowDate).ToList())
                .Where(t1 => t1.Entries.Any(t2 => t2.Date >= nowDate))
                .ToListAsync();
                // An empty snapshot is refused rather than stored as a version with no records.
                if (miObj.Count <= 0)
                    throw Oops.Bah("没有可保存的数据");
                mi = JsonConvert.SerializeObject(miObj);
            }
            else
            {
                var miObj = await Rep.Change<ApsMi>().AsQueryable()
                .Includes(t1 => t1.Entries.Where(t2 => t2.Date >= nowDate).ToList())
                .Where(t1 => t1.Entries.Any(t2 => t2.Date >= nowDate))
                .ToListAsync();
                if (miObj.Count <= 0)
                    throw Oops.Bah("没有可保存的数据");
                mi = JsonConvert.SerializeObject(miObj);
            }
            // The id is generated before the insert so it can be returned without reading the row
            // back. Data holds the whole snapshot as one JSON string.
            var save = new ApsMiVersion { Id = YitIdHelper.NextId(), IsTemp = input.IsTemp, Version = input.Version, Data = mi };
            await Rep.Change<ApsMiVersion>().InsertAsync(save);
            return save.Id;
        }

        [HttpPost("reset"), UnitOfWork]
        public virtual async Task ResetAsync(ApsMiVersionResetInput input)
        {
            var version = await Rep.Change<ApsMiVersion>().GetFirstAsync(r => r.Id == input.Id);
            // The cut-off is taken at restore time, not at the time the version was saved.
            var nowDate = DateTime.Now.Date;

            if (version.IsTemp)
            {
                var miObj = JsonConvert.DeserializeObject<List<ApsTempMi>>(version.Data);
                foreach (var mi in miObj)
                {
                    // Entries dated before today are dropped. For example, a version saved on the
                    // 1st with entries for the 1st to the 5th, restored on the 3rd, keeps only the
                    // 3rd to the 5th.
                    if (mi.Entries != null)
                        mi.Entries.RemoveAll(entry => entry.Date < nowDate);
                }
                var newMis = new List<ApsTempMi>();
                var restoredEntries = new List<ApsTempMiEntry>();
                foreach (var item in miObj)
                {
                    // Records are matched by MiId, not by Id. An existing record is kept as it is
                    // and only receives the snapshot's entries, re-pointed to its own Id through
                    // ApsMiId. A record missing from the table is rebuilt from the snapshot copy
                    // and queued for insertion together with its entries.
                    var oldMi = await Rep.Change<ApsTempMi>().AsQueryable().FirstAsync(t1 => t1.MiId == item.MiId);
                    var saveMi = oldMi ?? item.Adapt<ApsTempMi>();
                    saveMi.Entries = item.Entries;
                    saveMi.Entries.ForEach(r =>
                    {
                        r.ApsMiId = saveMi.Id;
                    });
                    if (oldMi == null)
                        newMis.Add(saveMi);
                    else
                        restoredEntries.AddRange(saveMi.Entries);
                }
                // Every entry from today onward is deleted for all records in the table, including
                // records absent from the snapshot, so the future schedule ends up matching the
                // version exactly. This must run after the lookups and before both inserts, or the
                // restored entries would be removed again.
                await Rep.Change<ApsTempMiEntry>().AsDeleteable().Where(r => r.Date >= nowDate).ExecuteCommandAsync();
                if (restoredEntries.Count > 0)
                    await Rep.Change<ApsTempMiEntry>().InsertRangeAsync(restoredEntries);
                // New records go through a navigation insert, which writes each record and its
                // Entries together.
                if (newMis.Count > 0)
                    await Rep.RootContext.InsertNav(newMis).Include(it => it.Entries).ExecuteCommandAsync();
            }
            else
            {
                // This branch mirrors the temporary one, using ApsMi and ApsMiEntry.
                var miObj = JsonConvert.DeserializeObject<List<ApsMi>>(version.Data);
                foreach (var mi in miObj)
                {
                    if (mi.Entries != null)
                        mi.Entries.RemoveAll(entry => entry.Date < nowDate);
                }
                var newMis = new List<ApsMi>();
                var restoredEntries = new List<ApsMiEntry>();
                foreach (var item in miObj)
                {
                    var oldMi = await Rep.Change<ApsMi>().AsQueryable().FirstAsync(t1 => t1.MiId == item.MiId);
                    var saveMi = oldMi ?? item.Adapt<ApsMi>();
                    saveMi.Entries = item.Entries;
                    saveMi.Entries.ForEach(r =>
                    {
                        r.ApsMiId = saveMi.Id;
                    });
                    if (oldMi == null)
                        newMis.Add(saveMi);
                    else
                        restoredEntries.AddRange(saveMi.Entries);
                }
                await Rep.Change<ApsMiEntry>().AsDeleteable().Where(r => r.Date >= nowDate).ExecuteCommandAsync();
                if (restoredEntries.Count > 0)
                    await Rep.Change<ApsMiEntry>().InsertRangeAsync(restoredEntries);
                if (newMis.Count > 0)
                    await Rep.RootContext.InsertNav(newMis).Include(it => it.Entries).ExecuteCommandAsync();
            }
        }
    }
}
