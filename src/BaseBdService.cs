/*
 * Gives master-data entities shared behaviour: numbering and uniqueness checks in the add and
 * update hooks, batch forbid and enable endpoints, and lookup queries. Forbid and enable pass each
 * id to ExecActions with a lambda. For each id, the lambda loads the entity, checks its current
 * state and opens a transaction context. It then runs the before hook, changes the forbid fields,
 * updates the row, runs the after hook and commits. The lookup endpoints read through the same
 * repository: one pages the entities that are not forbidden, and the other returns one entity with
 * its one-to-many children.
 */
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using SqlSugar;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Entity;
using Lanvirex.Application.Entity;

namespace Lanvirex.Application;

/// <summary>
/// 基础数据服务基类
/// </summary>
public abstract class BaseBdService<TEntity, TLookupInputDto, TLookupOutputDto> : LanvirexBaseService<TEntity>, ILookup<TLookupInputDto, TLookupOutputDto>
    where TEntity : BdEntityBase, new()
    where TLookupInputDto : LookupInput
    where TLookupOutputDto : class, new()
{
    protected BaseBdService(IServiceProvider serviceProvider, SqlSugarRepository<TEntity> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// 添加前钩子：统一编码规则、唯一性校验
    /// </summary>
    protected override void OnBeforeAdd(TEntity entity)
    {
        // The base hook runs before the number is filled in and checked.
        base.OnBeforeAdd(entity);

        // A blank or whitespace-only number is generated from the code rule, and this void hook
        // blocks on the async call.
        if (string.IsNullOrWhiteSpace(entity.Number))
            entity.Number = GenerateNumberAsync(entity).GetAwaiter().GetResult();

        // The entity's own Id is excluded, so only another row holding the same number fails. For
        // example, adding "A01" while row 5 already has "A01" throws BaseBd1002.
        if (Rep.IsAny(u => u.Number == entity.Number && u.Id != entity.Id))
            throw Oops.Bah(BaseErrorCode.BaseBd1002, [entity.Number]);
    }

    /// <summary>
    /// 更新前钩子：唯一性校验
    /// </summary>
    protected override void OnBeforeUpdate(TEntity entity)
    {
        base.OnBeforeUpdate(entity);

        // Keeping the unchanged number on update passes, because the entity's own row is excluded.
        // No number is generated here, so a blank number is checked as it is.
        if (Rep.IsAny(u => u.Number == entity.Number && u.Id != entity.Id))
            throw Oops.Bah(BaseErrorCode.BaseBd1003, [entity.Number]);
    }

    /// <summary>
    /// 删除成功消息钩子
    /// </summary>
    protected override string GetDeleteSuccessMsg(TEntity entity)
    {
        return L.Text["编码: {0} 删除成功", entity.Number];
    }

    /// <summary>
    /// 禁用（批量）
    /// </summary>
    [HttpPost("forbid")]
    public virtual Task<List<ExecResult>> ForbidAsync(IdsInput input)
    {
        // The lambda runs once per id, and the text it returns is the success message for that id.
        var list = ExecActions(input.Ids, id =>
        {
            var entity = InnerGetAsync(u => u.Id == id).GetAwaiter().GetResult();
            if (entity == null)
                throw Oops.Bah(BaseErrorCode.Base1000, id);
            // An entity that is already forbidden is rejected, so a repeated forbid cannot
            // overwrite who forbade it and when.
            if (entity.IsForbid)
                throw Oops.Bah(BaseErrorCode.BaseBd1000, entity.Number);

            // A new transaction is opened only when none is active; otherwise the hooks and the
            // update join the outer one. If a hook throws, Commit is not reached.
            using var tran = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

            OnBeforeForbid(entity);
            entity.IsForbid = true;
            entity.ForbiddenUserId = CurUserId;
            entity.ForbiddenUserName = CurUserName;
            entity.ForbiddenTime = DateTime.Now;
            Rep.Update(entity);
            OnAfterForbid(entity);

            tran.Commit();
            return L.Text["编码: {0} 禁用成功", entity.Number];
        });

        // All work is done synchronously, so the finished list is wrapped in a completed task.
        return Task.FromResult(list);
    }

    /// <summary>
    /// 启用（批量）
    /// </summary>
    [HttpPost("enable")]
    public virtual Task<List<ExecResult>> EnableAsync(IdsInput input)
    {
        var list = ExecActions(input.Ids, id =>
        {
            var entity = InnerGetAsync(u => u.Id == id).GetAwaiter().GetResult();
            if (entity == null)
                throw Oops.Bah(BaseErrorCode.Base1000, id);
            // Only a forbidden entity can be enabled.
            if (!entity.IsForbid)
                throw Oops.Bah(BaseErrorCode.BaseBd1001, entity.Number);

            using var tran = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

            OnBeforeEnable(entity);
            entity.IsForbid = false;
            // The forbid audit fields are cleared so that an enabled entity carries no stale
            // forbid data.
            entity.ForbiddenUserId = null;
            entity.ForbiddenUserName = null;
            entity.ForbiddenTime = null;
            Rep.Update(entity);
            OnAfterEnable(entity);

            tran.Commit();
            return L.Text["编码: {0} 启用成功", entity.Number];
        });

        return Task.FromResult(list);
    }

    /// <summary>
    /// 禁用前钩子
    /// </summary>
    protected virtual void OnBeforeForbid(TEntity entity) { }

    /// <summary>
    /// 禁用后钩子
    /// </summary>
    protected virtual void OnAfterForbid(TEntity entity) { }

    /// <summary>
    /// 启用前钩子
    /// </summary>
    protected virtual void OnBeforeEnable(TEntity entity) { }

    /// <summary>
    /// 启用后钩子
    /// </summary>
    protected virtual void OnAfterEnable(TEntity entity) { }

    /// <summary>
    /// 下推查询列表（分页）
    /// </summary>
    [HttpPost("lookupQuery")]
    public virtual async Task<SqlSugarPagedList<TLookupOutputDto>> LookupQueryAsync(TLookupInputDto input)
    {
        // Forbidden entities never appear in a lookup. The keyword matches number or name, and all
        // filters that are set are combined with AND.
        var source = Rep.AsQueryable()
            .Where(u => !u.IsForbid)
            .WhereIF(!string.IsNullOrEmpty(input.Keyword), u => u.Number.Contains(input.Keyword!) || u.Name.Contains(input.Keyword!))
            .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.Number.Contains(input.Number!))
            .WhereIF(!string.IsNullOrEmpty(input.Name), u => u.Name.Contains(input.Name!));

        // Id is the fallback sort column, and the auto-fill Select maps columns onto same-named
        // DTO properties.
        return await source.OrderBuilder(input, "", "Id", true)
            .Select(u => new TLookupOutputDto(), true)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 获取下推数据
    /// </summary>
    [HttpGet("getLookupData")]
    public async Task<object> GetLookupDataAsync([FromQuery] StringIdInput input)
    {
        var entityInfo = Rep.Context.EntityMaintenance.GetEntityInfo<TEntity>();
        // The names of the one-to-many navigation properties are read from the entity metadata.
        var navigationNames = entityInfo.Columns
            .Where(u => u.Navigat != null && u.Navigat.GetNavigateType() == NavigateType.OneToMany)
            .Select(u => u.PropertyName)
            .ToArray();

        // Those navigations are loaded one level deep. A non-numeric Id makes Convert.ToInt64
        // throw, and if no row matches, the result is null.
        var entity = await Rep.AsQueryable()
            .IncludesAllFirstLayer(navigationNames)
            .FirstAsync(u => u.Id == Convert.ToInt64(input.Id));

        return entity!;
    }

    /// <summary>
    /// 获取编码
    /// </summary>
    protected virtual async Task<string> GenerateNumberAsync(TEntity entity)
    {
        // The rule key is the runtime type name plus "_Number", so a Material entity uses
        // "Material_Number".
        return await App.GetService<SysCodeRuleService>(ServiceProvider).GenerateNoAsync(entity.GetType().Name + "_Number", entity);
    }
}
