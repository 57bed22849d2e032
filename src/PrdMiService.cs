/*
 * Manages production orders and their operation entries. Auditing an order can hand each entry's
 * undispatched quantity to new audited dispatch records; unauditing removes those dispatches and
 * any draft inspection that came from the order. Other endpoints copy an order into an unsaved
 * draft, close entries, flag emergency stops and mark entries started. The services reach other
 * tables with Rep.Change<T>() and get the dispatch and inspection services from ServiceProvider.
 * The batch endpoints clean the requested entry ids, read entry and header data through a join,
 * update the rows in a unit of work, and return one ExecResult for each cleaned id.
 */
using Lanvirex.Core.Extension;
using Furion.Localization;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Enum;
using Lanvirex.Application.ErrorCodes;
using Yitter.IdGenerator;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application;

/// <summary>
/// 生产制令单业务实现
/// </summary>
public partial class PrdMiService : PrdBaseBillService<PrdMi>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Creates one dispatch for each entry of the order that still has quantity left to dispatch.
    /// Each dispatch is audited as soon as it is added, and the first audit that fails throws.
    /// After the loop, the dispatch service checks the touched entries and the order's status is
    /// refreshed.
    /// </summary>
    private async Task Dispatch(long id)
    {
        var dispatchService = ServiceProvider.GetService<PrdDispatchService>();
        var checkMiEntryIds = new List<long>();

        var mi = await Rep.Change<PrdMi>().GetFirstAsync(u => u.Id == id);
        // Entry rows carry their order's id in Id and their own key in EntryId, so this filter
        // loads every entry of the order.
        var entries = await Rep.Change<PrdMiEntry>().AsQueryable().Where(u => u.Id == id).ToListAsync();
        foreach (var entry in entries)
        {
            // The quantity left to dispatch is the operation quantity minus what is already
            // dispatched. For example, OperQty 100 and DispatchQty 40 give a dispatch of 60. Fully
            // dispatched or over-dispatched entries are skipped.
            var qty = entry.OperQty - entry.DispatchQty;
            if (qty <= 0) continue;

            var dispatch = new PrdDispatch
            {
                Id = YitIdHelper.NextId(),
                DocumentStatus = DocumentStatus.Draft,
                DispatchStatus = PrdDispatchStatus.NotStarted,
                Memo = entry.Memo,

                MiId = mi.Id,
                MiEntryId = entry.EntryId,
                MaterialId = mi.MaterialId,
                DepartmentId = mi.DepartmentId,
                OperNo = entry.OperNo,
                OperId = entry.OperId,
                OperQty = entry.OperQty,
                DispatchQty = qty,
                UnitId = mi.UnitId,
                BeginDate = DateTime.Now.Date,
                EndDate = DateTime.Now.Date.AddDays(1),
                IsOutSrc = entry.IsOutSrc,
                IsRework = mi.IsRework,

                CreateTime = DateTime.Now,
                OpEmpId = null,
                DpEmpId = null,
                EquipmentId = null,
                BuildTranCode = "",
            };

            // Only entries that actually got a dispatch are passed to CheckMiDispatch after the
            // loop.
            checkMiEntryIds.Add(entry.EntryId);

            await dispatchService.AddAsync(dispatch);
            // The new dispatch is audited at once so that it is released for work. A failed audit
            // throws and stops any further dispatches for the order.
            var res = await dispatchService.AuditAsync(new IdsInput { Ids = [dispatch.Id] });
            if (!res.First().IsSuccess)
            {
                throw Oops.Bah(res.First().Message);
            }
        }
        await dispatchService.CheckMiDispatch(checkMiEntryIds);
        RefreshStatus([mi.Id]);
    }

    /// <summary>
    /// Unauditing is allowed only while the order's status is NotStarted and no inspection sourced
    /// from this order is in Execute state.
    /// </summary>
    protected override void OnBeforeUnAudit(PrdMi entity)
    {
        base.OnBeforeUnAudit(entity);

        if (entity.Status != PrdMiStatus.NotStarted)
        {
            throw Oops.Bah(PrdErrorCode.PrdMi1005, entity.BillNo);
        }

        if (Rep.Change<QmInspect>().IsAny(u => u.SrcBillId == entity.Id && u.DocumentStatus == DocumentStatus.Execute))
        {
            throw Oops.Bah(PrdErrorCode.PrdMi1006, entity.BillNo);
        }
    }

    /// <summary>
    /// Cascades the unaudit to work created from the order. Each non-cancelled dispatch linked by
    /// MiId is unaudited first if it is in Execute state, then deleted. Afterwards one draft
    /// inspection sourced from the order is deleted. Any failure throws.
    /// </summary>
    protected override void OnAfterUnAudit(PrdMi entity)
    {
        base.OnAfterUnAudit(entity);
        var dispatchService = ServiceProvider.GetService<PrdDispatchService>();
        var dispatchs = Rep.Change<PrdDispatch>().GetList(r => r.MiId == entity.Id && !r.IsCancel);
        foreach (var dispatch in dispatchs)
        {
            // An executing dispatch is unaudited before it is deleted, since deletion here is
            // applied only after the unaudit succeeds.
            if (dispatch.DocumentStatus == DocumentStatus.Execute)
            {
                var uares = dispatchService.UnAuditAsync(new IdsInput { Ids = [dispatch.Id] }).GetAwaiter().GetResult();
                if (!uares.First().IsSuccess)
                {
                    throw Oops.Bah(uares.First().Message);
                }
            }
            // The async service calls are awaited synchronously because this override is not
            // async.
            var res = dispatchService.DeleteAsync(new IdsInput { Ids = [dispatch.Id] }).GetAwaiter().GetResult();
            if (!res.First().IsSuccess)
            {
                throw Oops.Bah(res.First().Message);
            }
        }

        //自动删除质检
        var inspect = Rep.Change<QmInspect>().AsQueryable().First(f => f.SrcBillId == entity.Id && f.DocumentStatus == DocumentStatus.Draft);
        // Only the first matching draft inspection is looked up and removed.
        if (inspect != null)
        {
            var qmInspectService = ServiceProvider.GetService<QmInspectService>();
            var inspectRes = qmInspectService.DeleteAsync(new IdsInput { Ids = [inspect.Id] }).GetAwaiter().GetResult();
            if (!inspectRes.First().IsSuccess)
            {
                throw Oops.Bah(inspectRes.First().Message);
            }
        }
    }

    /// <summary>
    /// Loads an order together with its navigation collections and resets its identity, approval,
    /// cancel, create and update fields and its progress counters. The result is a draft-like copy
    /// that the client can edit. Nothing is saved here.
    /// </summary>
    [HttpGet("copyForEdit")]
    public async Task<PrdMi> CopyForEdit([FromQuery] IdInput input)
    {
        var copy = await Rep.AsQueryable().IncludeNavCol().FirstAsync(u => u.Id == input.Id);
        copy.Id = 0;
        copy.BillNo = null;
        copy.DocumentStatus = DocumentStatus.Draft;
        copy.ApproveTime = null;
        copy.ApproveUserId = null;
        copy.ApproveUserName = null;
        copy.IsCancel = false;
        copy.CancelTime = null;
        copy.CancelUserId = null;
        copy.CancelUserName = null;
        copy.CreateTime = DateTime.Now;
        copy.CreateUserId = null;
        copy.CreateUserName = null;
        copy.UpdateTime = null;
        copy.UpdateUserId = null;
        copy.UpdateUserName = null;

        copy.Status = PrdMiStatus.NotStarted;
        copy.IsPrinted = false;
        copy.MadeQty = 0;

        // Each entry's keys, operation status and every progress quantity are reset, so the copy
        // starts with no dispatch, receipt or finish history.
        foreach (var entry in copy.Entries)
        {
            entry.Id = 0;
            entry.EntryId = 0;
            entry.OperStatus = PrdOperStatus.NotStarted;
            entry.DispatchQty = 0;
            entry.TransOutQty = 0;
            entry.ReceiveQty = 0;
            entry.FinishQty = 0;
            entry.QualifiedQty = 0;
            entry.UnqualifiedQty = 0;
            entry.ReworkQty = 0;
            entry.ScrapQty = 0;
            entry.OutSrcQty = 0;
        }

        return copy;
    }

    /// <summary>
    /// Closes the given entries through ExecActions and tags each result message with the close
    /// reason. It then asks the dispatch service and this service to refresh statuses for the
    /// collected ids.
    /// </summary>
    [HttpPost("operClose")]
    public Task<List<ExecResult>> OperClose(EntryIdsInput input)
    {
        //根据分录id更新关闭、完工状态设置
        //关闭下推的派工单
        var dispatchIds = new List<long>();
        var miIds = new List<long>();

        var response = ExecActions(input.EntryIds, u =>
        {
            return u + " " + CloseMessage.通过工序列表关闭;
        });
        var dispatchService = ServiceProvider.GetService<PrdDispatchService>();
        dispatchService.RefreshStatus(dispatchIds);
        RefreshStatus(miIds);

        return Task.FromResult(response);
    }

    /// <summary>
    /// Flags the given entries as emergency-stopped and records the time and the current user.
    /// </summary>
    [HttpPost("emergencyStop")]
    public Task<List<ExecResult>> EmergencyStop(EntryIdsInput input)
    {
        // Ids that are null, zero or negative are dropped and duplicates removed. For example, [5,
        // 5, 0, 7] becomes [5, 7]. An empty result returns an empty list without touching the
        // database.
        var entryIds = input.EntryIds?
            .Where(u => u > 0)
            .Distinct()
            .ToList() ?? [];

        if (entryIds.Count == 0)
        {
            return Task.FromResult(new List<ExecResult>());
        }

        var numericEntryIds = entryIds.ToList();
        // This lookup is read before the update, so IsEmergencyStop reflects each row's state from
        // before this call. It is used both to report unknown ids and to word the messages.
        var entryMap = Rep.Context.Queryable<PrdMiEntry>()
            .InnerJoin<PrdMi>((me, m) => me.Id == m.Id)
            .Where((me, m) => numericEntryIds.Contains(me.EntryId))
            .Select((me, m) => new
            {
                me.EntryId,
                me.Seq,
                me.IsEmergencyStop,
                m.BillNo
            })
            .ToList()
            .ToDictionary(u => u.EntryId, u => u);

        var now = DateTime.Now;
        var result = new List<ExecResult>();

        try
        {
            // The update covers every cleaned id. Ids with no row simply match nothing.
            using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            Rep.Change<PrdMiEntry>().AsUpdateable()
                .SetColumns(u => new PrdMiEntry
                {
                    IsEmergencyStop = true,
                    EmergencyStopTime = now,
                    EmergencyStopUserId = CurUserId,
                    EmergencyStopUserName = CurUserName
                })
                .Where(u => numericEntryIds.Contains(u.EntryId)).ExecuteCommand();
            uow.Commit();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, ex.Message);
            // If the update throws, every requested id is reported as failed with the exception
            // message.
            foreach (var id in entryIds)
            {
                result.Add(new ExecResult
                {
                    IsSuccess = false,
                    Id = id,
                    Message = ex.Message
                });
            }
            return Task.FromResult(result);
        }

        foreach (var id in entryIds)
        {
            var row = entryMap.GetValueOrDefault(id);
            if (row == null)
            {
                result.Add(new ExecResult
                {
                    IsSuccess = false,
                    Id = id,
                    Message = L.Text["Id: {0} 数据不存在", id]
                });
                continue;
            }

            // A row that was already stopped still counts as a success but gets an "already
            // stopped" message.
            var message = row.IsEmergencyStop ?
                L.Text["生产制令单：{0} 行：{1} 已急停", row.BillNo, row.Seq] :
                L.Text["生产制令单：{0} 行：{1} 急停成功", row.BillNo, row.Seq];
            result.Add(new ExecResult { IsSuccess = true, Id = id, Message = message });
        }

        return Task.FromResult(result);
    }

    /// <summary>
    /// Marks entries as started, clears their emergency-stop flag and records the start time and
    /// user. Entries in Finished or Completed status are left unchanged.
    /// </summary>
    [HttpPost("startWork")]
    public Task<List<ExecResult>> StartWork(EntryIdsInput input)
    {
        var entryIds = input.EntryIds?
            .Where(u => u > 0)
            .Distinct()
            .ToList() ?? [];

        if (entryIds.Count == 0)
        {
            return Task.FromResult(new List<ExecResult>());
        }

        var numericEntryIds = entryIds.ToList();
        var data = Rep.Context.Queryable<PrdMiEntry>()
            .InnerJoin<PrdMi>((me, m) => me.Id == m.Id)
            .Where((me, m) => numericEntryIds.Contains(me.EntryId))
            .Select((me, m) => new
            {
                me.EntryId,
                me.Seq,
                me.OperStatus,
                m.BillNo
            });

        var entryMap = data.ToList().ToDictionary(u => u.EntryId, u => u);
        // Only entries that exist and are not Finished or Completed are updated. For example, with
        // ids [5, 7] where 7 is Finished, only 5 is written.
        var startableEntryIds = entryMap.Values
            .Where(u => u.OperStatus != PrdOperStatus.Finished && u.OperStatus != PrdOperStatus.Completed)
            .Select(u => u.EntryId)
            .ToList();

        var now = DateTime.Now;
        var result = new List<ExecResult>();

        try
        {
            // When nothing is startable, no unit of work is opened and the loop below only reports
            // failures.
            if (startableEntryIds.Count > 0)
            {
                using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
                Rep.Change<PrdMiEntry>().AsUpdateable()
                    .SetColumns(u => new PrdMiEntry
                    {
                        IsEmergencyStop = false,
                        StartTime = now,
                        StartUserId = CurUserId,
                        StartUserName = CurUserName,
                        OperStatus = PrdOperStatus.Started
                    })
                    .Where(u => startableEntryIds.Contains(u.EntryId)).ExecuteCommand();
                uow.Commit();
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, ex.Message);
            foreach (var id in entryIds)
            {
                result.Add(new ExecResult
                {
                    IsSuccess = false,
                    Id = id,
                    Message = ex.Message
                });
            }
            return Task.FromResult(result);
        }

        // Each cleaned id gets exactly one result: "not found", "finished/completed, cannot
        // start", or "started", in the order of the cleaned input.
        foreach (var id in entryIds)
        {
            var row = entryMap.GetValueOrDefault(id);
            if (row == null)
            {
                result.Add(new ExecResult
                {
                    IsSuccess = false,
                    Id = id,
                    Message = L.Text["Id: {0} 数据不存在", id]
                });
                continue;
            }

            if (row.OperStatus == PrdOperStatus.Finished || row.OperStatus == PrdOperStatus.Completed)
            {
                result.Add(new ExecResult
                {
                    IsSuccess = false,
                    Id = id,
                    Message = L.Text["生产制令单：{0} 行：{1} 已完工/完结，不能开工", row.BillNo, row.Seq]
                });
                continue;
            }

            result.Add(new ExecResult { IsSuccess = true, Id = id, Message = L.Text["生产制令单：{0} 行：{1} 开工成功", row.BillNo, row.Seq] });
        }

        return Task.FromResult(result);
    }
}
