/*
 * Selects approved assembly bills that still need pushing and turns each into one push record per
 * sub-entry, then records the push outcome on the bill. Subclasses choose the bill types.
 * QueryLocalObject builds the records, and UpdateFlag is then called with one bill's records and
 * its push result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Admin.NET.Core;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Stk;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem;

public abstract class StkAssembledAppNSPushHandle : BasePushHandle<StkAssembledAppNsPushData>
{
    protected StkAssembledAppNSPushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) : base(
        serviceProvider, context)
    {
    }

    /// <summary>
    /// Bill types a concrete handler selects; only bills whose BillType is in this list are
    /// queried.
    /// </summary>
    protected abstract List<string> QueryBillTypes { get; }

    public override async Task<List<StkAssembledAppNsPushData>> QueryLocalObject(
        DateTime? queryBeginTime = null,
        DateTime? queryEndTime = null,
        IList<string> queryBillNos = null)
    {
        // Bills marked Failed are picked up again with unpushed ones, so a later run retries them;
        // the bill-number and approve-time filters apply only when given.
        var billEntities = await Context.Queryable<StkAssembledApp>().IncludeNavCol()
            .Where(u => u.DocumentStatus == DocumentStatus.Approved)
            .Where(u => QueryBillTypes.Contains(u.BillType))
            .Where(u => u.PushFlag == PushFlag.UnPushed || u.PushFlag == PushFlag.Failed)
            .WhereIF(queryBillNos != null && queryBillNos.Count > 0, u => queryBillNos.Contains(u.BillNo))
            .WhereIF(queryBeginTime.HasValue, u => u.ApproveTime >= queryBeginTime)
            .WhereIF(queryEndTime.HasValue, u => u.ApproveTime <= queryEndTime).ToListAsync();

        // Creators are fetched once for the distinct ids, then matched to each bill in memory.
        var createUsers = await QueryUserList(billEntities.Where(u => u.CreateUserId.HasValue)
            .Select(p => p.CreateUserId.Value).Distinct().ToList());
        // Only the first entry is used, so each bill needs at least one entry or First throws. Its
        // sub-entries fan out: one entry with three sub-entries gives three records sharing Bill
        // and Entry, and zero sub-entries gives none.
        return billEntities.SelectMany(u => u.Entries.First().SubEntries, (u, p) => new StkAssembledAppNsPushData
        {
            BillId = u.Id.ToString() ?? "",
            BillNo = u.BillNo,
            CreateUser = createUsers.FirstOrDefault(o => o.Id == u.CreateUserId),
            Bill = u,
            Bill_Warehouse = u.Warehouse,
            Bill_NsWarehouse = u.NsWarehouse,
            Entry = u.Entries.First(),
            Entry_Material = u.Entries.First().Material,
            Entry_BatchFile = u.Entries.First().BatchFile,
            Entry_WhArea = u.Entries.First().WhArea,
            Entry_WhLoc = u.Entries.First().WhLoc,
            Entry_Container = u.Entries.First().Container,
            Entry_Unit = u.Entries.First().Unit,
            Entry_Owner = u.Entries.First().Owner,
            Entry_AuxPropValue = u.Entries.First().AuxPropValue,
            SubEntry = p,
            SubEntry_Material = p.Material,
            SubEntry_BatchFile = p.BatchFile,
            SubEntry_WhArea = p.WhArea,
            SubEntry_WhLoc = p.WhLoc,
            SubEntry_Container = p.Container,
            SubEntry_Unit = p.Unit,
            SubEntry_Owner = p.Owner,
            SubEntry_AuxPropValue = p.AuxPropValue
        }).ToList();
    }

    public override async Task UpdateFlag(List<StkAssembledAppNsPushData> localObjects,
        EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
    {
        // Only the first record's BillNo is read, so the list must be non-empty and hold a single
        // bill; every row with that BillNo becomes Pushed on success, Failed otherwise.
        var firstLocalObjects = localObjects[0];
        await Context.Updateable<StkAssembledApp>().SetColumns(u => new StkAssembledApp
            {
                PushFlag = esSyncPushResult.IsSuccess ? PushFlag.Pushed : PushFlag.Failed
            })
            .Where(u => u.BillNo == firstLocalObjects.BillNo).ExecuteCommandAsync();
    }
}
