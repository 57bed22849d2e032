/*
 * Adds document-lifecycle rules to the shared CRUD service for bill entities. Before an add, a
 * blank bill number is generated and a supplied one is checked for duplicates. Update, delete,
 * audit, un-audit and cancel each reject a cancelled bill. Audit moves a bill from Unavailable to
 * Available, un-audit moves it back, and cancel works only from Unavailable. Each endpoint loads
 * every requested id, checks its state, then inside a unit of work runs a before hook, changes and
 * stamps the entity, saves it, runs an after hook and commits. Subclasses override the empty hooks
 * and GenerateBillNoAsync.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System.Linq.Expressions;

namespace Lanvirex.Application;

/// <summary>
/// 单据基础实现，
/// 常规单据业务有 添加单据、编辑单据、删除单据、审核单据、反审核单据、作废单据、获取表头及分录详情
/// </summary>
/// <typeparam name="TEntity"></typeparam>
/// <typeparam name="TPageInputDto"></typeparam>
/// <typeparam name="TPageOutputDto"></typeparam>
public abstract class BaseBillService<TEntity, TPageInputDto, TPageOutputDto> : LanvirexBaseService<TEntity, TPageInputDto, TPageOutputDto>
    , IBillService<TEntity>
    where TEntity : BillEntityBase, new()
    where TPageInputDto : BasePageInput
    where TPageOutputDto : class, new()
{
    #region 构造函数

    protected BaseBillService(
        IServiceProvider serviceProvider,
        SqlSugarRepository<TEntity> rep)
        : base(serviceProvider, rep)
    {
    }

    #endregion 构造函数

    #region override 基础增、删、改钩子

    protected override void OnBeforeAdd(TEntity entity)
    {
        base.OnBeforeAdd(entity);

        // 自动生成单据编号
        if (string.IsNullOrWhiteSpace(entity.BillNo))
            entity.BillNo = GenerateBillNoAsync(entity).ConfigureAwait(false).GetAwaiter().GetResult();
        else
        {
            // 如果外部传入了编号，进行重复校验
            var exist = Rep.GetFirst(u => u.BillNo == entity.BillNo);
            // Any stored row with the same BillNo rejects the add; only a supplied number is
            // checked this way.
            if (exist != null)
                throw Oops.Bah(BaseErrorCode.BaseBill1004, entity.BillNo);
        }
    }

    protected override void OnBeforeUpdate(TEntity entity)
    {
        base.OnBeforeUpdate(entity);
        if (entity.IsCancel)
            throw Oops.Bah(BaseErrorCode.BaseBill1006, entity.BillNo);

        // An audited (Available) bill cannot be edited until it is un-audited.
        if (entity.DocumentStatus == DocumentStatus.Available)
            throw Oops.Bah(BaseErrorCode.BaseBill1002, entity.BillNo);
    }

    /// <summary>
    /// ***(核心步骤)***
    /// 删除单据前的操作
    /// 1. 必须是未作废
    /// 2. 必须是未审核
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnBeforeDelete(TEntity entity)
    {
        base.OnBeforeDelete(entity);
        if (entity.IsCancel)
            throw Oops.Bah(BaseErrorCode.BaseBill1006, entity.BillNo);

        // An audited bill must likewise be un-audited before it can be deleted.
        if (entity.DocumentStatus == DocumentStatus.Available)
            throw Oops.Bah(BaseErrorCode.BaseBill1003, entity.BillNo);
    }

    protected override string GetDeleteSuccessMsg(TEntity entity)
    {
        return L.Text["单据: {0} 删除成功", entity.BillNo]!;
    }

    #endregion override 基础增、删、改钩子

    #region Endpoint 审核、反审核、作废

    [HttpPost("audit")]
    public virtual Task<List<ExecResult>> AuditAsync(IdsInput input)
    {
        // ExecActions gets the ids and a per-id delegate that returns the success message or
        // throws a friendly exception; the batch runs synchronously and is wrapped in a completed
        // task.
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var entity = InnerGetAsync(u => u.Id == id).ConfigureAwait(false).GetAwaiter().GetResult();
            if (entity == null)
                throw Oops.Bah(BaseErrorCode.Base1000, id);

            if (entity.IsCancel)
                throw Oops.Bah(BaseErrorCode.BaseBill1006, entity.BillNo);

            // Auditing a bill that is already Available is refused, so audit only moves
            // Unavailable to Available.
            if (entity.DocumentStatus == DocumentStatus.Available)
                throw Oops.Bah(BaseErrorCode.BaseBill1000, entity.BillNo);

            // The hooks and the update run inside this unit of work, so an exception from either
            // one leaves Commit unreached.
            using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

            // The before hook sees the bill still unaudited, and the after hook sees it stamped
            // and saved.
            OnBeforeAudit(entity);
            entity.DocumentStatus = DocumentStatus.Available;
            entity.ApproveUserId = CurUserId;
            entity.ApproveUserName = CurUserName;
            entity.ApproveTime = DateTime.Now;
            Rep.Update(entity);
            OnAfterAudit(entity);
            uow.Commit();

            return L.Text["单据: {0} 审核成功", entity.BillNo]!;
        }));
    }

    [HttpPost("unAudit")]
    public virtual Task<List<ExecResult>> UnAuditAsync(IdsInput input)
    {
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var entity = InnerGetAsync(u => u.Id == id).ConfigureAwait(false).GetAwaiter().GetResult();
            if (entity == null)
                throw Oops.Bah(BaseErrorCode.Base1000, id);

            if (entity.IsCancel)
                throw Oops.Bah(BaseErrorCode.BaseBill1006, entity.BillNo);

            // Un-audit is allowed only from Available, which mirrors the audit check.
            if (entity.DocumentStatus == DocumentStatus.Unavailable)
                throw Oops.Bah(BaseErrorCode.BaseBill1001, entity.BillNo);

            using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

            OnBeforeUnAudit(entity);
            entity.DocumentStatus = DocumentStatus.Unavailable;
            // Clearing the approver fields leaves no audit stamps on a bill that is Unavailable
            // again.
            entity.ApproveUserId = null;
            entity.ApproveUserName = null;
            entity.ApproveTime = null;
            Rep.Update(entity);
            OnAfterUnAudit(entity);
            uow.Commit();

            return L.Text["单据: {0} 反审核成功", entity.BillNo]!;
        }));
    }

    [HttpPost("cancel")]
    public virtual Task<List<ExecResult>> CancelAsync(IdsInput input)
    {
        return Task.FromResult(ExecActions(input.Ids, id =>
        {
            var entity = InnerGetAsync(u => u.Id == id).ConfigureAwait(false).GetAwaiter().GetResult();
            if (entity == null)
                throw Oops.Bah(BaseErrorCode.Base1000, id);

            if (entity.IsCancel)
                throw Oops.Bah(BaseErrorCode.BaseBill1006, entity.BillNo);

            // Only an unaudited bill can be cancelled, so an audited one must be un-audited first.
            if (entity.DocumentStatus != DocumentStatus.Unavailable)
                throw Oops.Bah(BaseErrorCode.BaseBill1007, entity.BillNo);

            using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

            OnBeforeCancel(entity);
            entity.IsCancel = true;
            entity.CancelUserId = CurUserId;
            entity.CancelUserName = CurUserName;
            entity.CancelTime = DateTime.Now;
            Rep.Update(entity);
            OnAfterCancel(entity);
            uow.Commit();

            return L.Text["单据: {0} 作废成功", entity.BillNo]!;
        }));
    }

    /// <summary>
    /// The audit, un-audit and cancel endpoints call these hooks inside their unit of work, so
    /// throwing from one stops that bill's transition before Commit.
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

    /// <summary>
    /// 重写此方法自动生成单据自定义编号
    /// </summary>
    /// <returns></returns>
    protected virtual Task<string> GenerateBillNoAsync(TEntity entity)
    {
        // The code-rule key is the runtime type name plus "_BillNo", so an entity class named
        // SaleOrder uses the key "SaleOrder_BillNo".
        return App.GetService<SysCodeRuleService>(ServiceProvider)
            .GenerateNoAsync($"{entity.GetType().Name}_BillNo", entity);
    }

    #endregion Endpoint 审核、反审核、作废
}
