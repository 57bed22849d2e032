/*
 * Loads purchase material-return application bills that are approved and still waiting for a push
 * or marked failed, and turns them into transfer push data. Each push entry becomes one
 * StkTransferPushData. The push data carries the bill, the entry, the entry's material, batch,
 * warehouse, location, unit and owner, and the bill's creator. Linked transfer notices and out
 * notices are queried with their entries as part of loading. UpdateFlag then marks the bills by
 * bill number as pushed or failed, which decides whether the next load picks them up again.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Mapster;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.ExternalSystem
{
    /// <summary>
    /// Abstract, so each target system supplies its own subclass of this query and flag logic.
    /// </summary>
    public abstract class StkPurRappPushHandle : BasePushHandle<StkTransferPushData>
    {
        protected StkPurRappPushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
        {
        }

        public override async Task<List<StkTransferPushData>> QueryLocalObject(DateTime? queryBeginTime = null, DateTime? queryEndTime = null, IList<string> queryBillNos = null)
        {
            // Each WhereIF applies only when its condition holds. A null or empty bill-number list
            // adds no filter, and the ApproveTime bounds are inclusive at both ends.
            var query = Context.Queryable<ProjPurMrapp>()
                .IncludeNavCol()
                .Where(u => u.DocumentStatus == DocumentStatus.Approved)
                .Where(u => u.PushFlag == PushFlag.WaitPush || u.PushFlag == PushFlag.PushFail)
                .WhereIF(queryBillNos !=null && queryBillNos.Count > 0, u => queryBillNos.Contains(u.BillNo))
                .WhereIF(queryBeginTime.HasValue, u => u.ApproveTime >= queryBeginTime)
                .WhereIF(queryEndTime.HasValue, u => u.ApproveTime <= queryEndTime);
            var bills = await query.ToListAsync();
            // Collects distinct source ids of entries whose SrcBillKey equals the
            // StkTransferNotice type name. Entries without a SrcBillId are skipped.
            var transferNoticeIds = bills.SelectMany(u => u.Entries.Where(p => p.SrcBillId.HasValue && p.SrcBillKey == typeof(StkTransferNotice).Name).Select(p => p.SrcBillId)).Distinct().ToList();
            await Context.Queryable<StkTransferNotice>()
                   .Includes(u => u.Entries)
                   .Where(u => transferNoticeIds.Contains(u.Id))
                   .ToListAsync();
            // The same selection runs for entries sourced from StkOutNotice.
            var outNoticeIds = bills.SelectMany(u => u.Entries.Where(p => p.SrcBillId.HasValue && p.SrcBillKey == typeof(StkOutNotice).Name).Select(p => p.SrcBillId)).Distinct().ToList();
            await Context.Queryable<StkOutNotice>()
                   .Includes(u => u.Entries)
                   .Where(u => outNoticeIds.Contains(u.Id))
                   .ToListAsync();
            // Bills without a CreateUserId add no id to the user lookup.
            var createUsers = await QueryUserList(bills.Where(u=>u.CreateUserId.HasValue).Select(p => p.CreateUserId.Value).Distinct().ToList());
            // Rows come from PushEntries, not Entries. A bill with no push entries yields no row,
            // and CreateUser is null when no matching user was found.
            return bills.SelectMany(u => u.PushEntries.Select(p => new StkTransferPushData()
            {
                BillId = u.Id.ToString() ?? "",
                BillNo = u.BillNo,
                CreateUser = createUsers.FirstOrDefault(o => o.Id == u.CreateUserId),
                Bill_Warehouse = u.Warehouse,
                Entry = p,
                Bill = u,
                Entry_Material = p.Material,
                Entry_BatchFile = p.BatchFile,
                Entry_SrcWhArea = p.SrcWhArea,
                Entry_SrcWhLoc = p.SrcWhLoc,
                Entry_DestWhArea = p.DestWhArea,
                Entry_DestWhLoc = p.DestWhLoc,
                Entry_Unit = p.Unit,
                Entry_Owner = p.Owner,
            })).ToList();
        }

        /// <summary>
        /// Assumes every row in localObjects belongs to the same bill, and an empty list throws on
        /// index 0; the flag is written to ProjPurMrapp rows matched by bill number.
        /// </summary>
        public override async Task UpdateFlag(List<StkTransferPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
        {
            var firstLocalObjects = localObjects[0];
            // Success sets PushSuccess and anything else sets PushFail. Because the load selects
            // PushFail bills again, a failed bill is retried on the next run. Every ProjPurMrapp
            // with that bill number is updated, whatever isByLastPushTime is.
            await Context.Updateable<ProjPurMrapp>()
                .SetColumns(u => new ProjPurMrapp()
                {
                    PushFlag = esSyncPushResult.IsSuccess ? PushFlag.PushSuccess : PushFlag.PushFail,
                })
                .Where(u => u.BillNo == firstLocalObjects.BillNo)
                .ExecuteCommandAsync();
        }
    }
}
