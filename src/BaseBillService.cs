/*
 * Enforces the lifecycle rules for bill entities. A new bill gets a bill number from the code-rule
 * service when none is supplied, and it is rejected if that number already exists. Edits and
 * deletes are refused for cancelled or approved bills. The audit, unAudit and cancel endpoints
 * pass their ids to ExecActions. For each id, the lambda loads the bill and checks its state.
 * Inside one unit of work it then calls the before hook, sets the status and the user and time
 * stamps, updates the row, calls the after hook and commits.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;

namespace Lanvirex.Application;

public abstract class
    BaseBillService<TEntity> : LanvirexBaseService<TEntity>, IBillService<TEntity> where TEntity : BillEntityBase, new()
{
    protected BaseBillService(IServiceProvider serviceProvider, SqlSugarRepository<TEntity> rep) : base(serviceProvider,
        rep)
    {
    }

    /// <summary>
    /// The base checks run first. A blank or whitespace BillNo is then filled by blocking on the
    /// generator, so generated numbers pass the same uniqueness test as numbers the caller
    /// supplied.
    /// </summary>
    protected override void OnBeforeAdd(TEntity entity)
    {
        base.OnBeforeAdd(entity);

        if (string.IsNullOrWhiteSpace(entity.BillNo))
        {
            entity.BillNo = GenerateBillNoAsync(entity).GetAwaiter().GetResult();
        }

        // Example: if BillNo is "A001" and a stored row already has "A001", the add fails with
        // BaseBill1004 and that number.
        var any = Rep.IsAny(u=>u.BillNo == entity.BillNo);

        if(any)
        {
            throw Oops.Bah(BaseErrorCode.BaseBill1004, entity.BillNo);
        }
    }

    /// <summary>
    /// The cancelled check comes first, so a bill that is both cancelled and approved reports
    /// BaseBill1006 rather than BaseBill1002.
    /// </summary>
    protected override void OnBeforeUpdate(TEntity entity)
    {
        base.OnBeforeUpdate(entity);

        if (entity.IsCancel)
        {
            throw Oops.Bah(BaseErrorCode.BaseBill1006, entity.BillNo);
        }

        if (entity.DocumentStatus == DocumentStatus.Approved)
        {
            throw Oops.Bah(BaseErrorCode.BaseBill1002, entity.BillNo);
        }
    }

    /// <summary>
    /// These are the same guards as for update, but an approved bill gives BaseBill1003 here.
    /// </summary>
    protected override void OnBeforeDelete(TEntity entity)
    {
        base.OnBeforeDelete(entity);

        if (entity.IsCancel)
        {
            throw Oops.Bah(BaseErrorCode.BaseBill1006, entity.BillNo);
        }

        if (entity.DocumentStatus == DocumentStatus.Approved)
        {
            throw Oops.Bah(BaseErrorCode.BaseBill1003, entity.BillNo);
        }
    }

    protected override string GetDeleteSuccessMsg(TEntity entity)
    {
        return L.Text["单据: {0} 删除成功", entity.BillNo];
    }

    [HttpPost("audit")]
    public virtual Task<List<ExecResult>> AuditAsync(IdsInput input)
    {
        // Audit rejects bills that are missing, cancelled or already approved, so it accepts any
        // other status.
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var byId = InnerGetAsync(u => u.Id == id).GetAwaiter().GetResult();
            if (byId == null)
            {
                throw Oops.Bah(BaseErrorCode.Base1000, id);
            }

            if (byId.IsCancel)
            {
                throw Oops.Bah(BaseErrorCode.BaseBill1006, byId.BillNo);
            }

            if (byId.DocumentStatus == DocumentStatus.Approved)
            {
                throw Oops.Bah(BaseErrorCode.BaseBill1000, byId.BillNo);
            }

            // The flag from IsNoTran makes the unit of work start its own transaction only when
            // none is already open. If a hook or the update throws, Commit is never reached.
            using var unitOfWork = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            // The before hook runs before DocumentStatus changes, so it still sees the bill as
            // unapproved.
            OnBeforeAudit(byId);
            byId.DocumentStatus = DocumentStatus.Approved;
            byId.ApproveUserId=CurUserId;
            byId.ApproveUserName=CurUserName;
            byId.ApproveTime=DateTime.Now;
            Rep.Update(byId);
            OnAfterAudit(byId);
            unitOfWork.Commit();
            return L.Text["单据: {0} 审核成功", byId.BillNo];
        }));
    }

    [HttpPost("unAudit")]
    public virtual Task<List<ExecResult>> UnAuditAsync(IdsInput input)
    {
        // UnAudit refuses bills that are already Draft and returns any other status to Draft.
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var byId = InnerGetAsync(u => u.Id == id).GetAwaiter().GetResult();
            if (byId == null)
            {
                throw Oops.Bah(BaseErrorCode.Base1000, id);
            }

            if (byId.IsCancel)
            {
                throw Oops.Bah(BaseErrorCode.BaseBill1006, byId.BillNo);
            }

            if (byId.DocumentStatus == DocumentStatus.Draft)
            {
                throw Oops.Bah(BaseErrorCode.BaseBill1001, byId.BillNo);
            }

            using var unitOfWork = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            OnBeforeUnAudit(byId);
            byId.DocumentStatus = DocumentStatus.Draft;
            // The approver fields are cleared so that a bill reverted to Draft keeps no approval
            // stamp.
            byId.ApproveUserId = null;
            byId.ApproveUserName = null;
            byId.ApproveTime=null;
            Rep.Update(byId);
            OnAfterUnAudit(byId);
            unitOfWork.Commit();
            return L.Text["单据: {0} 反审核成功", byId.BillNo];
        }));
    }

    [HttpPost("cancel")]
    public virtual Task<List<ExecResult>> CancelAsync(IdsInput input)
    {
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var byId = InnerGetAsync(u => u.Id == id).GetAwaiter().GetResult();
            if (byId == null)
            {
                throw Oops.Bah(BaseErrorCode.Base1000, id);
            }

            if (byId.IsCancel)
            {
                throw Oops.Bah(BaseErrorCode.BaseBill1006, byId.BillNo);
            }

            // Only Draft bills can be cancelled. An approved bill must go through unAudit first,
            // moving from Approved to Draft, and can then be cancelled.
            if (byId.DocumentStatus != DocumentStatus.Draft)
            {
                throw Oops.Bah(BaseErrorCode.BaseBill1007, byId.BillNo);
            }

            using var unitOfWork = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            OnBeforeCancel(byId);
            // After this flag is set, update, delete, audit, unAudit and cancel all reject the
            // bill with BaseBill1006.
            byId.IsCancel = true;
            byId.CancelUserId=CurUserId;
            byId.CancelUserName = CurUserName;
            byId.CancelTime=DateTime.Now;
            Rep.Update(byId);
            OnAfterCancel(byId);
            unitOfWork.Commit();
            return L.Text["单据: {0} 作废成功", byId.BillNo];
        }));
    }


    /// <summary>
    /// These empty hooks let subclasses add work inside the same unit of work as the status change.
    /// </summary>
    protected virtual void OnBeforeAudit(TEntity entity)
    {
    }

    protected virtual void OnAfterAudit(TEntity entity)
    {
    }

    protected virtual void OnBeforeUnAudit(TEntity entity)
    {
    }

    protected virtual void OnAfterUnAudit(TEntity entity)
    {
    }

    protected virtual void OnBeforeCancel(TEntity entity)
    {
    }

    protected virtual void OnAfterCancel(TEntity entity)
    {
    }

    protected virtual Task<string> GenerateBillNoAsync(TEntity entity)
    {
        // The rule key comes from the runtime type name, so an entity class named Order uses the
        // key "Order_BillNo".
        return App.GetService<SysCodeRuleService>(ServiceProvider).GenerateNoAsync($"{entity.GetType().Name}_BillNo", entity);
    }
}
