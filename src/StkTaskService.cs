/*
 * Manages warehouse task bills (StkTask) through a dynamic API built on a shared bill service,
 * switching off the generic edit, import and cancel endpoints and adding task workflow actions.
 * TaskHandle checks the quantities a user says were handled against the task entries, then builds
 * and audits an out-stock or in-stock bill whose entries point back through SrcTaskId and
 * SrcTaskEntryId. RefreshStatus reads those links in reverse: it sums audited downstream entry
 * quantities per task entry to recompute ExecQty, RemainExecQty and the entry and header statuses.
 * ManualClose, CancelAllocate and EntryCancelAllocate release lock or pre-in inventory, or roll it
 * back through delete, and refresh the source bill. Each per-id action opens its own SqlSugar unit
 * of work that joins an outer transaction when one is already open.
 */
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Kingdee.CDP.WebApi.SDK;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lanvirex.Application.ErrorCodes;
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

namespace Lanvirex.Application;

/// <summary>
/// 任务管理服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "StkTask", Order = 100)]
public class StkTaskService : StkBaseBillService<StkTask>, IDynamicApiController, ITransient
{
    public StkTaskService(IServiceProvider serviceProvider, SqlSugarRepository<StkTask> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [NonAction]
    public override Task<long> AddAsync(StkTask input)
    {
        // [NonAction] keeps the generic add off the HTTP API, so tasks can be added only by
        // in-process callers; the body just delegates to the base service.
        return base.AddAsync(input);
    }

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [NonAction]
    public override Task UpdateAsync(StkTask input)
    {
        // Tasks cannot be edited through this service: any call throws, whatever the input.
        throw new NotSupportedException();
    }

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [NonAction]
    public override Task<List<ExecResult>> DeleteAsync(IdsInput input)
    {
        // Hidden from the HTTP API but still called internally by CancelAllocate and
        // EntryCancelAllocate after the task has been unaudited.
        return base.DeleteAsync(input);
    }

    /// <summary>
    /// 导入
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    [NonAction]
    public override Task Import(IFormFile file)
    {
        // Import is switched off for tasks; any call throws.
        throw new NotSupportedException();
    }

    /// <summary>
    /// 导入模板下载
    /// </summary>
    /// <returns></returns>
    [NonAction]
    public override Task<FileContentResult> ImportTemplate()
    {
        // The import template is switched off together with Import.
        throw new NotSupportedException();
    }

    [NonAction]
    public override Task<List<ExecResult>> CancelAsync(IdsInput input)
    {
        // Generic cancel is switched off; tasks are withdrawn through CancelAllocate,
        // EntryCancelAllocate or ManualClose instead.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Default filter panel for the custom query: code and name fields use Like with a text input,
    /// status and type fields use Equals with a select, and Date uses Between with a date range
    /// control.
    /// </summary>
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return
        [
            new () { FieldName="BillNo", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="DocumentStatus", Op=DataQueryOp.Equals, InputCtrl= InputCtrlType.Select},
            new () { FieldName="Date", Op=DataQueryOp.Between, InputCtrl= InputCtrlType.DateRange},
            new () { FieldName="TaskType", Op=DataQueryOp.Equals, InputCtrl= InputCtrlType.Select},
            new () { FieldName="Status", Op=DataQueryOp.Equals, InputCtrl= InputCtrlType.Select},
            new () { FieldName="SrcBillNo", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="Entries_MaterialNumber", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="Entries_MaterialName", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="Entries_BatchNo", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="Entries_SrcWhAreaNumber", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="Entries_SrcWhAreaName", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="Entries_SrcWhLocNumber", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="Entries_SrcWhLocName", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="Entries_SrcContainerNumber", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="Entries_DestWhAreaNumber", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="Entries_DestWhAreaName", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="Entries_DestWhLocNumber", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="Entries_DestWhLocName", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="Entries_DestContainerNumber", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="Entries_OwnerNumber", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
            new () { FieldName="Entries_OwnerName", Op=DataQueryOp.Like, InputCtrl= InputCtrlType.Input},
        ];
    }

    /// <summary>
    /// Default visible columns for the custom query, in order: header fields, then the Entries_
    /// fields, then the create and update audit fields.
    /// </summary>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        return [
        "BillNo",
        "DocumentStatus",
        "Date",
        "TaskType",
        "Status",
        "SrcBillType",
        "SrcBillNo",
        "WarehouseNumber",
        "WarehouseName",
        
        "Entries_Seq",
        "Entries_EntryStatus",
        "Entries_SrcBillEntrySeq",
        "Entries_MaterialNumber",
        "Entries_MaterialName",
        "Entries_BatchNo",
        "Entries_ProduceDate",
        "Entries_ExpiryDate",
        "Entries_SrcWhAreaNumber",
        "Entries_SrcWhAreaName",
        "Entries_SrcWhLocNumber",
        "Entries_SrcWhLocName",
        "Entries_SrcContainerNumber",
        "Entries_DestWhAreaNumber",
        "Entries_DestWhAreaName",
        "Entries_DestWhLocNumber",
        "Entries_DestWhLocName",
        "Entries_DestContainerNumber",
        "Entries_Qty",
        "Entries_ExecQty",
        "Entries_RemainExecQty",
        "Entries_UnitNumber",
        "Entries_UnitName",
        "Entries_OwnerNumber",
        "Entries_OwnerName",
        "Entries_AuxPropValueNumber",
        "Entries_AuxPropValueName",
        "Entries_GrossWeight",
        "Entries_PackingVolume",
        "Entries_PackingQty",
        "Entries_IsAllowLocReplace",
        "Entries_IsAllowBatchNoReplace",
        "Entries_ManualCloseTime",
        "Entries_ManualCloseUserName",
        "Entries_EntryMemo",
        "Entries_UsedRuleNumber",
        "Entries_UsedRuleName",

        "CreateTime",
        "CreateUserName",
        "UpdateTime",
        "UpdateUserName"];
    }

    protected override void BeforeCustomQueryPage(
    IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<dynamic> query)
    {
        // Filters are added before the base hook so the base sees the restricted query; the area
        // filter is applied twice, once on the source and once on the destination area column, and
        // both apply to the same query.
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "Entries_SrcWhAreaId");
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "Entries_DestWhAreaId");
        query.AddOwnerFilter(columnInfos, ServiceProvider, "Entries_OwnerId");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }

    /// <summary>
    /// Base add logic runs first, then remaining quantities are recomputed so the saved entries
    /// hold a RemainExecQty consistent with their Qty and ExecQty.
    /// </summary>
    protected override void OnBeforeAdd(StkTask entity)
    {
        base.OnBeforeAdd(entity);
        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// Same recomputation as on add, so both save paths store a RemainExecQty consistent with Qty
    /// and ExecQty.
    /// </summary>
    protected override void OnBeforeUpdate(StkTask entity)
    {
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    private void BeforeSaveHandle(StkTask entity)
    {
        foreach (var entry in entity.Entries)
        {
            // Plain difference with no lower bound: Qty 10 and ExecQty 3 give 7, while ExecQty 12
            // gives -2. RefreshStatus, by contrast, clamps the value at 0.
            entry.RemainExecQty = entry.Qty - entry.ExecQty;
        } ;
    }

    protected override void OnAfterAdd(StkTask entity)
    {
        base.OnAfterAdd(entity);
    }

    /// <summary>
    /// After the base checks, inventory records tied to this task id are rolled back before the row
    /// is removed, which is how cancel-allocation frees what the task held.
    /// </summary>
    protected override void OnBeforeDelete(StkTask entity)
    {
        base.OnBeforeDelete(entity);
        InventoryService.RollbackInventoryByTaskId(entity.Id);
    }

    /// <summary>
    /// The three selectors below are passed to SrcBillRefreshStatus; a task has one source bill, so
    /// this returns a one-item list with its SrcBillKey.
    /// </summary>
    private List<string> GetSrcBillKeys(StkTask entity)
    {
        return [entity.SrcBillKey];
    }

    /// <summary>
    /// Returns the task's single SrcBillId, whatever key is passed.
    /// </summary>
    private List<long> GetSrcBillIds(StkTask entity, string srcBillKey)
    {
        return [entity.SrcBillId];
    }

    /// <summary>
    /// Tasks name no source tasks, so the list is empty.
    /// </summary>
    private List<long> GetSrcTaskIds(StkTask entity)
    {
        return [];
    }

    /// <summary>
    /// Auditing a task changes what the source bill has allocated, so the source bill's status is
    /// refreshed after the base audit logic.
    /// </summary>
    protected override void OnAfterAudit(StkTask entity)
    {
        base.OnAfterAudit(entity);

        //源单刷新状态
        SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
    }

    protected override void OnBeforeUnAudit(StkTask entity)
    {
        // A task can be unaudited only while it is still Unexec; once any execution has been
        // recorded, StkTask1001 is raised with the bill number.
        if (entity.Status != StkTaskStatus.Unexec)
            throw Oops.Bah(StkErrorCode.StkTask1001, entity.BillNo);

        base.OnBeforeUnAudit(entity);
    }

    /// <summary>
    /// Mirrors OnAfterAudit: the source bill status is refreshed once the task is unaudited.
    /// </summary>
    protected override void OnAfterUnAudit(StkTask entity)
    {
        base.OnAfterUnAudit(entity);

        //源单刷新状态
        SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
    }

    /// <summary>
    /// 取消分配  等同于 撤销 -> 删除
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("cancelAllocate")]
    public Task<List<ExecResult>> CancelAllocate(IdsInput input)
    {
        // ExecActions runs the lambda once per id and collects a result for each; the work is
        // synchronous, so it is wrapped in Task.FromResult.
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            // Begins a transaction only when none is open (IsNoTran), so the unaudit and delete
            // below commit or fail together; a throw before Commit leaves them uncommitted.
            using var unitOfWork = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

            var entity = Rep.Context.Queryable<StkTask>().First(u => u.Id == id);

            // Only tasks with no execution yet can be cancelled; StkTask1003 otherwise.
            if (entity.Status != StkTaskStatus.Unexec)
                throw Oops.Bah(StkErrorCode.StkTask1003, entity.BillNo);

            //撤销
            var unAuditRet = UnAuditAsync(new IdsInput() { Ids = [id] }).GetAwaiter().GetResult();
            // The task is unaudited before it is deleted, matching the unaudit-then-delete order
            // this action stands for; each call gets a one-id list, so index 0 is this task's
            // result, and a failure is rethrown so Commit is skipped.
            if (!unAuditRet[0].IsSuccess)
                throw Oops.Bah(unAuditRet[0].Message);

            //删除
            var deleteRet = DeleteAsync(new IdsInput() { Ids = [id] }).GetAwaiter().GetResult();
            if (!deleteRet[0].IsSuccess)
                throw Oops.Bah(deleteRet[0].Message);

            // Commits only after both unaudit and delete succeeded.
            unitOfWork.Commit();

            // The success message names both the source bill and the task bill numbers.
            return (string)L.Text["单据：{0}，任务: {1} 取消分配成功", entity.SrcBillNo, entity.BillNo];
        }));
    }

    [HttpPost("entryCancelAllocate")]
    public Task<List<ExecResult>> EntryCancelAllocate(EntryIdsInput input)
    {
        // Entry ids are mapped to their parent tasks (StkTaskEntry.Id holds the task id, as the
        // lookups below rely on); ids that match no entry yield no rows and so get no result at
        // all.
        var entries = Rep.Change<StkTaskEntry>().AsQueryable()
            .Where(t => input.EntryIds.Contains(t.EntryId)).ToList();
        var ids = entries.Select(u => u.Id).Distinct().ToList();

        return Task.FromResult(ExecActions(ids, id =>
        {
            using var unitOfWork = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

            // Entries are loaded with the task so the requested entries can be compared with the
            // full entry set.
            var entity = Rep.Context.Queryable<StkTask>().Includes(u => u.Entries).First(u => u.Id == id);

            // Same rule as CancelAllocate: the whole task must still be Unexec, even when only
            // some entries are targeted.
            if (entity.Status != StkTaskStatus.Unexec)
                throw Oops.Bah(StkErrorCode.StkTask1003, entity.BillNo);

            // Picks out this task's share of the requested entries. If a task has entries A and B
            // and both are requested, the task is unaudited and deleted; if only A is requested, A
            // alone goes to ManualClose.
            var currentEntries = entries.FindAll(t => t.Id == id);

            //如果当前单据的分录都撤销，则删除整单
            if (entity.Entries.All(e => currentEntries.Any(c => c.EntryId == e.EntryId)))
            {
                //撤销
                var unAuditRet = UnAuditAsync(new IdsInput() { Ids = [id] }).GetAwaiter().GetResult();
                // Whole-task path: same unaudit-then-delete sequence and index-0 result checks as
                // CancelAllocate.
                if (!unAuditRet[0].IsSuccess)
                    throw Oops.Bah(unAuditRet[0].Message);

                //删除
                var deleteRet = DeleteAsync(new IdsInput() { Ids = [id] }).GetAwaiter().GetResult();
                if (!deleteRet[0].IsSuccess)
                    throw Oops.Bah(deleteRet[0].Message);
            }
            else
            {
                //调用分录手动关闭接口
                var closeRet = ManualClose(new EntryIdsInput()
                {
                    EntryIds = currentEntries.Select(t => t.EntryId).ToList()
                }).GetAwaiter().GetResult();
                // ManualClose returns a result for each entry; the first failure is rethrown so
                // the outer unit of work does not commit. ManualClose's own units of work join
                // this open transaction.
                var failRet = closeRet.FirstOrDefault(t => !t.IsSuccess);
                if (failRet != null)
                    throw Oops.Bah(failRet.Message);
            }

            // Commits either the whole-task removal or the partial manual close.
            unitOfWork.Commit();
            return (string)L.Text["单据：{0}，任务: {1} 取消分配成功", entity.SrcBillNo, entity.BillNo];
        }));
    }

    /// <summary>
    /// Marks each listed entry as allowing batch replacement, which TaskHandle checks; [UnitOfWork]
    /// runs the single update in a transaction, and ids that match no entry are simply not updated.
    /// </summary>
    [HttpPost("setBatchNoReplace")]
    [UnitOfWork]
    public async Task SetBatchNoReplace(EntryIdsInput input)
    {
        await Rep.Context.Updateable<StkTaskEntry>()
            .SetColumns(u => new StkTaskEntry { IsAllowBatchNoReplace = true })
            .Where(u => input.EntryIds.Contains(u.EntryId))
            .ExecuteCommandAsync();
    }

    [HttpPost("manualClose")]
    public Task<List<ExecResult>> ManualClose(EntryIdsInput input)
    {
        // Collects the tasks touched so each is refreshed once, after all entries are processed.
        List<long> taskIds = [];

        var ret = ExecActions(input.EntryIds, entryId =>
        {
            // An unknown entry id raises Base1002 with that id, which ExecActions records as this
            // entry's result.
            var entry = Rep.Context.Queryable<StkTaskEntry>().First(u => u.EntryId == entryId);
            if (entry == null)
            {
                throw Oops.Bah(BaseErrorCode.Base1002, entryId);
            }

            // The parent task supplies the source bill links written into the inventory changes
            // below.
            var entity = Rep.Context.Queryable<StkTask>().First(u => u.Id == entry.Id);

            //不能是完成或手动关闭任务单
            if (entry.EntryStatus is StkTaskEntryStatus.Finished or StkTaskEntryStatus.ManualClosed)
                throw Oops.Bah(StkErrorCode.StkTask1002, entity.BillNo, entry.Seq);

            // The task is recorded before the close is written, so it is refreshed after the loop
            // even if a later step for this entry throws.
            if (!taskIds.Contains(entity.Id))
            {
                taskIds.Add(entity.Id);
            }

            // Holds the lock and pre-in changes for this entry; an entry with neither link adds
            // nothing and only its status changes.
            var screenLockInvs = new List<StkInvChange>();
            // Status and closer details are set in memory here and saved by the update inside the
            // unit of work below.
            entry.EntryStatus = StkTaskEntryStatus.ManualClosed;
            entry.ManualCloseTime = DateTime.Now;
            entry.ManualCloseUserId = CurUserId;
            entry.ManualCloseUserName = CurUserName;
            //筛选库存：
            //任务分录-锁定库存试算：用事务分录的任务单行Id(RelLockInvId)字段，匹配对应的 StkInvLockLog的Id
            if (entry.RelLockInvId != null)
            {
                // Releases the unexecuted part of the lock at the source location: Qty 10 and
                // ExecQty 4 give LockQty -6. InventoryId ties the change to the lock record the
                // entry refers to.
                screenLockInvs.Add(new StkInvChange()
                {
                    InvLockLogType = StkInvLockLogType.TaskEntryManualClose,
                    MaterialId = entry.MaterialId,
                    BatchNo = entry.BatchNo,
                    ProduceDate = entry.ProduceDate,
                    ExpiryDate = entry.ExpiryDate,
                    LockQty = -(entry.Qty - entry.ExecQty),
                    OwnerId = entry.OwnerId,
                    AuxPropValueId = entry.AuxPropValueId,
                    WhLocId = entry.SrcWhLocId!.Value,
                    ContainerId = entry.SrcContainerId,
                    UnitId = entry.UnitId,
                    RelBillKey = entity.SrcBillKey,
                    RelBillNo = entity.SrcBillNo,
                    RelBillType = entity.SrcBillType,
                    RelSeq = entry.SrcBillEntrySeq,
                    RelBillId = entity.SrcBillId,
                    RelBillEntryId = entry.SrcBillEntryId,
                    RelSourceBillNo = null,
                    InventoryId = entry.RelLockInvId,
                    RelTaskId = entity.Id,
                });
            }
            //任务分录-预入库试算：用事务分录的任务单行Id(RelPreInInvId)字段，匹配对应的 StkInvPreInLog的Id
            if (entry.RelPreInInvId != null)
            {
                // Same release for pre-in stock at the destination location: Qty 10 and ExecQty 4
                // give PreInQty -6.
                screenLockInvs.Add(new StkInvChange()
                {
                    InvPreInLogType = StkInvPreInLogType.TaskEntryManualClose,
                    MaterialId = entry.MaterialId,
                    BatchNo = entry.BatchNo,
                    ProduceDate = entry.ProduceDate,
                    ExpiryDate = entry.ExpiryDate,
                    PreInQty = -(entry.Qty - entry.ExecQty),
                    OwnerId = entry.OwnerId,
                    AuxPropValueId = entry.AuxPropValueId,
                    WhLocId = entry.DestWhLocId!.Value,
                    ContainerId = entry.DestContainerId,
                    UnitId = entry.UnitId,
                    RelBillKey = entity.SrcBillKey,
                    RelBillNo = entity.SrcBillNo,
                    RelBillType = entity.SrcBillType,
                    RelSeq = entry.SrcBillEntrySeq,
                    RelBillId = entity.SrcBillId,
                    RelBillEntryId = entry.SrcBillEntryId,
                    RelSourceBillNo = null,
                    InventoryId = entry.RelPreInInvId,
                    RelTaskId = entity.Id,
                });
            }

            // The transaction is opened only after the in-memory preparation, so the entry update,
            // inventory change and source refresh below commit together or not at all.
            using var unitOfWork = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            // Writes the ManualClosed status and closer fields set above.
            Rep.Context.Updateable(entry).ExecuteCommand();

            //调用库存服务进行批量处理
            InventoryService.UpdateInventory(screenLockInvs, "任务手动关闭", true);

            //源单刷新状态
            SrcBillRefreshStatus(entity, GetSrcBillKeys, GetSrcBillIds, GetSrcTaskIds);
            // Commits the entry, inventory and source-bill changes for this one entry.
            unitOfWork.Commit();
            // The message identifies the closed line by task bill number and entry sequence.
            return (string)L.Text["单据编号: {0} 序号: {1} 手动关闭成功", entity.BillNo, entry.Seq];
        });

        // Recomputes the status of every touched task; ManualClosed entries keep that status, so a
        // task whose open entries are all closed becomes Finished.
        RefreshStatus(taskIds);  //刷新状态
        return Task.FromResult(ret);
    }

    /// <summary>
    /// 刷新任务单状态
    /// </summary>
    [HttpPost("refreshStatus")]
    public void RefreshStatus(List<string> billNos)
    {
        // Bill numbers are turned into task ids; unknown numbers are dropped, and the id overload
        // does the work.
        var taskIds = Rep.Context.Queryable<StkTask>().Where(u => billNos.Contains(u.BillNo)).Select(u => u.Id)
            .ToList();
        RefreshStatus(taskIds);
    }

    [NonAction]
    public void RefreshStatus(List<long> ids)
    {
        // Loads the tasks with their entries; each task is recomputed and saved on its own.
        var entities = Rep.Context.Queryable<StkTask>()
            .Includes(u => u.Entries)
            .Where(u => ids.Contains(u.Id))
            .ToList();

        foreach (var entity in entities)
        {
            List<SrcEntryQtyInfo> srcEntryQtyInfo;
            // Chooses which downstream bills count as execution, by source bill type; only audited
            // downstream bills are counted, because the Where on the joined header's
            // DocumentStatus drops rows without an audited header. Any other key throws, which
            // also stops the remaining tasks in the list.
            switch (entity.SrcBillKey)
            {
                case "StkReceive":
                    // Receive tasks are executed by in-stock bills; SrcTaskEntryId links each
                    // downstream line to a task entry.
                    srcEntryQtyInfo = Rep.Context.Queryable<StkInStockEntry>()
                        .LeftJoin<StkInStock>((te, t) => te.Id == t.Id)
                        .Where((te, t) => t.DocumentStatus == DocumentStatus.Auditted && te.SrcTaskId == entity.Id)
                        .Select((te, t) => new SrcEntryQtyInfo()
                        {
                            SrcTaskEntryId = te.SrcTaskEntryId!.Value,
                            Qty = te.Qty
                        })
                        .ToList();
                    break;
                case "StkOutNotice":
                    //发货通知单
                    srcEntryQtyInfo = Rep.Context.Queryable<StkOutStockEntry>()
                        .LeftJoin<StkOutStock>((te, t) => te.Id == t.Id)
                        .Where((te, t) => t.DocumentStatus == DocumentStatus.Auditted && te.SrcTaskId == entity.Id)
                        .Select((te, t) => new SrcEntryQtyInfo()
                        {
                            SrcTaskEntryId = te.SrcTaskEntryId!.Value,
                            Qty = te.Qty
                        })
                        .ToList();

                    // Outbound notice tasks can be executed by out-stock and by transfer bills, so
                    // both sources are combined before summing.
                    var stkTransferEntryQtyInfos = Rep.Context.Queryable<StkTransferEntry>()
                        .LeftJoin<StkTransfer>((te, t) => te.Id == t.Id)
                        .Where((te, t) => t.DocumentStatus == DocumentStatus.Auditted && te.SrcTaskId == entity.Id)
                        .Select((te, t) => new SrcEntryQtyInfo()
                        {
                            SrcTaskEntryId = te.SrcTaskEntryId!.Value,
                            Qty = te.Qty
                        })
                        .ToList();
                    srcEntryQtyInfo.AddRange(stkTransferEntryQtyInfos);
                    break;
                case "StkTransferNotice":
                    // Transfer notice tasks are executed by transfer bills only.
                    srcEntryQtyInfo = Rep.Context.Queryable<StkTransferEntry>()
                        .LeftJoin<StkTransfer>((te, t) => te.Id == t.Id)
                        .Where((te, t) => t.DocumentStatus == DocumentStatus.Auditted && te.SrcTaskId == entity.Id)
                        .Select((te, t) => new SrcEntryQtyInfo()
                        {
                            SrcTaskEntryId = te.SrcTaskEntryId!.Value,
                            Qty = te.Qty
                        })
                        .ToList();
                    break;
                default:
                    throw new NotImplementedException(entity.SrcBillKey + " 刷新状态未实现");
            }


            foreach (var entry in entity.Entries)
            {
                //引用数量合计作为taskEntry的已执行数量
                var execQty = srcEntryQtyInfo.Where(u => u.SrcTaskEntryId == entry.EntryId).Sum(u => u.Qty);
                entry.ExecQty = execQty;

                // Clamped at zero: Qty 10 and ExecQty 7 give 3, while ExecQty 12 gives 0 instead
                // of -2.
                entry.RemainExecQty = entry.Qty - entry.ExecQty < 0 ? 0 : entry.Qty - entry.ExecQty;

                //分录状态为手动关闭时不更新。
                if (entry.EntryStatus is not StkTaskEntryStatus.ManualClosed)
                {
                    // With Qty 10, an ExecQty of 10 or more gives Finished, 1 to 9 gives
                    // Executing, and 0 gives Unexec; an entry with Qty 0 counts as Finished.
                    if (entry.ExecQty >= entry.Qty)
                        entry.EntryStatus = StkTaskEntryStatus.Finished;
                    else if (entry.ExecQty > 0)
                        entry.EntryStatus = StkTaskEntryStatus.Executing;
                    else
                    {
                        entry.EntryStatus = StkTaskEntryStatus.Unexec;
                    }
                }
            }

            //单据状态：
            if (entity.Entries.All(u => u.EntryStatus is StkTaskEntryStatus.ManualClosed
                                                     or StkTaskEntryStatus.Finished))
                entity.Status = StkTaskStatus.Finished;
            else if (entity.Entries.Any(u =>
                         u.EntryStatus is StkTaskEntryStatus.Executing or StkTaskEntryStatus.ManualClosed
                             or StkTaskEntryStatus.Finished))
                entity.Status = StkTaskStatus.Executing;
            else
                entity.Status = StkTaskStatus.Unexec;

            //更新
            Rep.Context.Updateable(entity.Entries).ExecuteCommand();
            // The header status computed above is Finished when every entry is Finished or
            // ManualClosed, Executing when any entry has moved past Unexec, and Unexec otherwise;
            // for example, one Executing entry next to one Unexec entry gives Executing, and a
            // task with no entries gives Finished because All holds on an empty list.
            Rep.Context.Updateable(entity).ExecuteCommand();
        }
    }

    /// <summary>
    /// Projection used by RefreshStatus: one downstream line's task-entry link and quantity.
    /// </summary>
    private class SrcEntryQtyInfo
    {
        public long SrcTaskEntryId { get; set; }
        public decimal Qty { get; set; }
    }

    /// <summary>
    /// 获取待处理的分录
    /// </summary>
    [HttpGet("getUnFinishTaskEntry")]
    public async Task<StkTask> GetUnFinishTaskEntry([FromQuery] IdInput input)
    {
        // Returns null when the task is Finished or nothing is left to do; otherwise the Entries
        // list is replaced in memory, not saved, with only the entries that are neither Finished
        // nor ManualClosed and still have RemainExecQty above zero.
        var entity = await InnerGetAsync(u => u.Id == input.Id);
        if (entity.Status == StkTaskStatus.Finished)
        {
            return null;
        }

        entity.Entries = entity.Entries
            .Where(u => u.EntryStatus != StkTaskEntryStatus.Finished &&
                        u.EntryStatus != StkTaskEntryStatus.ManualClosed &&
                        u.RemainExecQty > 0)
            .ToList();

        if (entity.Entries.Count == 0)
        {
            return null;
        }

        return entity;
    }

    /// <summary>
    /// 任务处理
    /// </summary>
    [HttpPost("taskHandle")]
    [UnitOfWork]
    public async Task<string> TaskHandle(StkTaskTaskHandleInput input)
    {
        // A missing task raises Base1000 with the requested id.
        var entity = await InnerGetAsync(u => u.Id == input.Id);
        if (entity == null)
        {
            throw Oops.Bah(BaseErrorCode.Base1000, input.Id);
        }

        // Rejects tasks that are Finished, or whose entries are all Finished or ManualClosed, even
        // when the header status has not been refreshed yet.
        if (entity.Status == StkTaskStatus.Finished ||
            entity.Entries.All(u => u.EntryStatus is StkTaskEntryStatus.Finished or StkTaskEntryStatus.ManualClosed))
        {
            throw Oops.Bah(StkErrorCode.StkTask1004, entity.BillNo);
        }

        // At least one line must carry a positive HandleQty; otherwise no downstream entry would
        // be created.
        if (input.Entries.Count(u => u.HandleQty > 0) == 0)
        {
            throw Oops.Bah(StkErrorCode.StkTask1008, entity.BillNo);
        }

        // Every input line is validated, including lines with zero HandleQty that will later be
        // skipped.
        foreach (var inputEntry in input.Entries)
        {
            var entry = entity.Entries.FirstOrDefault(u => u.EntryId == inputEntry.EntryId);
            if (entry == null)
            {
                throw Oops.Bah(BaseErrorCode.Base1002, inputEntry.EntryId);
            }

            //允许替代
            if (!entry.IsAllowBatchNoReplace)
            {
                // Unless batch replacement is allowed, batch number, production date and expiry
                // date must all match the task entry exactly.
                if (inputEntry.BatchNo != entry.BatchNo ||
                    inputEntry.ProduceDate != entry.ProduceDate ||
                    inputEntry.ExpiryDate != entry.ExpiryDate
                   )
                {
                    throw Oops.Bah(StkErrorCode.StkTask1005, entity.BillNo, entry.Seq);
                }
            }

            if (!entry.IsAllowLocReplace)
            {
                // Unless location replacement is allowed, the source area, destination location
                // and source container must match the task entry.
                if (inputEntry.SrcWhAreaId != entry.SrcWhAreaId
                    || inputEntry.DestWhLocId != entry.DestWhLocId
                    || inputEntry.SrcContainerId != entry.SrcContainerId)

                {
                    throw Oops.Bah(StkErrorCode.StkTask1006, entity.BillNo, entry.Seq);
                }
            }

            //处理数量未超过 剩余执行数
            if (inputEntry.HandleQty > entry.RemainExecQty)
            {
                // HandleQty is checked against the stored RemainExecQty: with 5 remaining, 5 is
                // accepted and 6 raises StkTask1007.
                throw Oops.Bah(StkErrorCode.StkTask1007, entity.BillNo, entry.Seq);
            }
        }

        string billNo;
        // Only outbound notice and receive tasks can be handled here; other source types,
        // including transfer notices that RefreshStatus does handle, throw.
        if (entity.SrcBillKey == "StkOutNotice")
        {
            billNo = await CreateOutNotice2OutStock(input, entity);
        }
        else if (entity.SrcBillKey == "StkReceive")
        {
            billNo = await CreateReceive2InStock(input, entity);
        }
        else
        {
            throw new NotImplementedException(entity.SrcBillKey + " 未支持");
        }

        // Returns a localized message containing the number of the bill that was created.
        return L.Text["任务处理完成，生成出库单：{0}", billNo];
    }

    private async Task<string> CreateOutNotice2OutStock(StkTaskTaskHandleInput input, StkTask entity)
    {
        // The out-stock service is resolved at call time, and its add and audit run inside
        // TaskHandle's unit of work.
        var stkOutStockService = ServiceProvider.GetService<StkOutStockService>();

        // The notice header is read without navigation properties, only to copy department,
        // supplier and customer; if it is missing, these are left null.
        var stkOutNoticeEntity = await Rep.Context.Queryable<StkOutNotice>().IncludeNavCol(false)
            .Where(u => u.Id == entity.SrcBillId).FirstAsync();

        //创建出库单
        StkOutStock stkOutStockEntity = new()
        {
            Id = 0,
            Date = DateTime.Now.Date,
            BillType = GetNextBillTypeNumber(entity.SrcBillKey, entity.SrcBillType, nameof(StkOutStock)),
            Status = StkOutStockStatus.Temporary,
            WarehouseId = entity.WarehouseId,
            DepartmentId = stkOutNoticeEntity?.DepartmentId,
            SupplierId = stkOutNoticeEntity?.SupplierId,
            CustomerId = stkOutNoticeEntity?.CustomerId,
            PushFlag = PushFlag.NoPush,
            Entries = input.Entries.Where(u => u.HandleQty > 0).Select((inputEntry, i) =>
            {
                // Only lines with positive HandleQty become entries, numbered by their position
                // after filtering: HandleQty of 0, 3 and 2 give entries with Seq 1 and 2. Weight,
                // volume and price scale with HandleQty, and PackingQty rounds up, so 2.5 × 3 =
                // 7.5 gives 8; entry.Material must be loaded.
                var entry = entity.Entries.First(p => p.EntryId == inputEntry.EntryId);
                return new StkOutStockEntry()
                {
                    Seq = (i + 1),
                    MaterialId = entry.MaterialId,
                    BatchNo = inputEntry.BatchNo,
                    ProduceDate = inputEntry.ProduceDate,
                    ExpiryDate = inputEntry.ExpiryDate,
                    SrcWhAreaId = inputEntry.SrcWhAreaId,
                    SrcWhLocId = inputEntry.SrcWhLocId,
                    DestWhAreaId = inputEntry.DestWhAreaId,
                    DestWhLocId = inputEntry.DestWhLocId,
                    Qty = inputEntry.HandleQty, //实出数量
                    UnitId = entry.UnitId,
                    ContainerId = inputEntry.DestContainerId,
                    OwnerId = entry.OwnerId,
                    AuxPropValueId = entry.AuxPropValueId,
                    GrossWeight = inputEntry.HandleQty * entry.Material.GrossWeight,
                    PackingVolume = inputEntry.HandleQty * entry.Material.PackingVolume,
                    PackingQty = (int)Math.Ceiling(inputEntry.HandleQty * entry.Material.StdPackingQty),
                    Price = entry.Material.Price,
                    TotalPrice = inputEntry.HandleQty * entry.Material.Price,
                    SrcBillKey = entity.SrcBillKey,
                    SrcBillNo = entity.SrcBillNo,
                    SrcBillEntrySeq = entry.SrcBillEntrySeq,
                    SrcBillId = entity.SrcBillId,
                    SrcBillEntryId = entry.SrcBillEntryId,
                    SrcTaskId = entity.Id,
                    SrcTaskEntryId = entry.EntryId,
                };
            }).ToList(),
        };

        //保存
        var id = await stkOutStockService.AddAsync(stkOutStockEntity);

        //自动审核
        var auditRet = await stkOutStockService.AuditAsync(new IdsInput { Ids = [id] });
        // The new bill is saved and then audited right away; a failed audit is rethrown, so
        // TaskHandle's [UnitOfWork] does not commit the saved bill.
        if (!auditRet.First().IsSuccess)
            throw Oops.Bah(auditRet.First().Message);

        //返回单据编号
        stkOutStockEntity = await stkOutStockService.GetAsync(new IdInput { Id = id });
        // BillNo is not set on the object built here, so the saved bill is read back to return its
        // number.
        return stkOutStockEntity.BillNo;
    }

    private async Task<string> CreateReceive2InStock(StkTaskTaskHandleInput input, StkTask entity)
    {
        // Same flow as CreateOutNotice2OutStock, but it builds an in-stock bill from a receive and
        // leaves Status unset.
        var stkInStockService = ServiceProvider.GetService<StkInStockService>();

        // Header lookup without navigation; a missing receive leaves department, supplier and
        // customer null.
        var stkReceiveEntity = await Rep.Context.Queryable<StkReceive>().IncludeNavCol(false)
            .Where(u => u.Id == entity.SrcBillId).FirstAsync();

        //创建入库单
        StkInStock stkInStockEntity = new()
        {
            Id = 0,
            Date = DateTime.Now.Date,
            BillType = GetNextBillTypeNumber(entity.SrcBillKey, entity.SrcBillType, nameof(StkInStock)),
            WarehouseId = entity.WarehouseId,
            DepartmentId = stkReceiveEntity?.DepartmentId,
            SupplierId = stkReceiveEntity?.SupplierId,
            CustomerId = stkReceiveEntity?.CustomerId,
            PushFlag = PushFlag.NoPush,
            Entries = input.Entries.Where(u => u.HandleQty > 0).Select((inputEntry, i) =>
            {
                // Same filtering, Seq numbering and quantity-scaled amounts as the out-stock
                // entries.
                var entry = entity.Entries.First(p => p.EntryId == inputEntry.EntryId);
                return new StkInStockEntry()
                {
                    Seq = (i + 1),
                    MaterialId = entry.MaterialId,
                    BatchNo = inputEntry.BatchNo,
                    ProduceDate = inputEntry.ProduceDate,
                    ExpiryDate = inputEntry.ExpiryDate,
                    SrcWhAreaId = inputEntry.SrcWhAreaId,
                    SrcWhLocId = inputEntry.SrcWhLocId,
                    DestWhAreaId = inputEntry.DestWhAreaId,
                    DestWhLocId = inputEntry.DestWhLocId,
                    Qty = inputEntry.HandleQty, //实入数量
                    UnitId = entry.UnitId,
                    ContainerId = inputEntry.DestContainerId,
                    OwnerId = entry.OwnerId,
                    AuxPropValueId = entry.AuxPropValueId,
                    GrossWeight = inputEntry.HandleQty * entry.Material.GrossWeight,
                    PackingVolume = inputEntry.HandleQty * entry.Material.PackingVolume,
                    PackingQty = (int)Math.Ceiling(inputEntry.HandleQty * entry.Material.StdPackingQty),
                    Price = entry.Material.Price,
                    TotalPrice = inputEntry.HandleQty * entry.Material.Price,
                    SrcBillKey = entity.SrcBillKey,
                    SrcBillNo = entity.SrcBillNo,
                    SrcBillEntrySeq = entry.SrcBillEntrySeq,
                    SrcBillId = entity.SrcBillId,
                    SrcBillEntryId = entry.SrcBillEntryId,
                    SrcTaskId = entity.Id,
                    SrcTaskEntryId = entry.EntryId,
                };
            }).ToList(),
        };

        //保存
        var id = await stkInStockService.AddAsync(stkInStockEntity);

        //自动审核
        var auditRet = await stkInStockService.AuditAsync(new IdsInput { Ids = [id] });
        // Auto-audit as on the outbound path; a failure is rethrown so the unit of work does not
        // commit the saved in-stock bill.
        if (!auditRet.First().IsSuccess)
            throw Oops.Bah(auditRet.First().Message);

        //返回单据编号
        stkInStockEntity = await stkInStockService.GetAsync(new IdInput { Id = id });
        // Reads the saved bill back to return the bill number that was assigned on save.
        return stkInStockEntity.BillNo;
    }

    /// <summary>
    /// 获取下一单据类型
    /// </summary>
    /// <param name="curEntityName"></param>
    /// <param name="curBillType"></param>
    /// <param name="nextEntityName"></param>
    /// <returns></returns>
    private string GetNextBillTypeNumber(string curEntityName, string curBillType, string nextEntityName)
    {
        // Finds the bill type row that has the current type number and entity name, then follows
        // its next-entry rows to the one whose NextEntityName is the bill being created, and
        // returns that row's NextBillTypeNumber. For example, an outbound notice type leads to the
        // type to use for the out-stock bill.
        return Rep.Change<StkBillType>().AsQueryable()
            .LeftJoin<StkBillTypeNextEntry>((t1, t2) => t1.Id == t2.Id)
            .Where((t1, t2) => t1.Number == curBillType && t1.EntityName == curEntityName &&
                               t2.NextEntityName == nextEntityName)
            .Select((t1, t2) => t2.NextBillTypeNumber)
            .First();
    }
}
