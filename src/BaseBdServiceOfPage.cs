/*
 * Shared base service for master-data entities that carry a Number, a Name and a forbidden flag,
 * building on the generic add/update/delete pipeline of LanvirexBaseService. The add and update
 * hooks keep Number unique, and on add they fill a blank Number from the system code-rule service.
 * The batch forbid and enable endpoints pass the id list and a per-id method to ExecActions. Each
 * per-id method loads the entity, checks its state and then runs its before-hook, field changes,
 * update and after-hook inside one unit of work. Two lookup endpoints serve pick lists: a paged
 * keyword search over enabled rows, and a single record with its one-to-many children.
 */
using Kingdee.CDP.WebApi.SDK.Common;
using Microsoft.AspNetCore.Mvc;
using Microsoft.CSharp.RuntimeBinder;
using System;
using Yitter.IdGenerator;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Entity;
using SqlSugar;
namespace Lanvirex.Application;
/// <summary>
/// 基础资料基础服务
/// </summary>
/// <typeparam name="TEntity">实体类型</typeparam>
/// <typeparam name="TPageInputDto">分页查询输入参数类型</typeparam>
/// <typeparam name="TPageOutputDto">分页查询输出参数类型</typeparam>
/// <typeparam name="TLookupOutputDto">下拉查询输出参数类型</typeparam>
/// <typeparam name="TLookupInputDto">下拉查询输入参数类型</typeparam>
public abstract class BaseBdService<TEntity, TPageInputDto, TPageOutputDto, TLookupInputDto, TLookupOutputDto> : LanvirexBaseService<TEntity, TPageInputDto, TPageOutputDto>, ILookup<TLookupInputDto, TLookupOutputDto> where TEntity : BdEntityBase, new() where TPageInputDto : BasePageInput where TPageOutputDto : class, new() where TLookupInputDto : LookupInput where TLookupOutputDto : class, new()
{
    /// <summary>
    /// 构造
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <param name="rep"></param>
    protected BaseBdService(IServiceProvider serviceProvider, SqlSugarRepository<TEntity> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// 新增前
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnBeforeAdd(TEntity entity)
    {
        // The base hook runs first, then Number is either generated or checked against other rows;
        // `u.Id != entity.Id` keeps the entity from matching itself.
        base.OnBeforeAdd(entity);
        if (string.IsNullOrWhiteSpace(entity.Number))
        {
            // The hook is synchronous, so the async generator is awaited by blocking on its
            // result.
            entity.Number = GenerateNumberAsync(entity).GetAwaiter().GetResult();
        }
        else if (Rep.GetFirst(u => u.Number == entity.Number && u.Id != entity.Id) != null)
        {
            throw Oops.Bah(BaseErrorCode.BaseBd1002, entity.Number);
        }
    }

    /// <summary>
    /// 更新前
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnBeforeUpdate(TEntity entity)
    {
        base.OnBeforeUpdate(entity);
        // Unlike add, a blank Number is not generated here. It is only compared against rows with
        // a different Id, so saving with an unchanged Number passes.
        if (Rep.GetFirst(u => u.Number == entity.Number && u.Id != entity.Id) != null)
            throw Oops.Bah(BaseErrorCode.BaseBd1003, entity.Number);
    }

    /// <summary>
    /// 获取删除内容
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    protected override string GetDeleteSuccessMsg(TEntity entity)
    {
        return L.Text["编码: {0} 删除成功", entity.Number];
    }

    /// <summary>
    /// 批量禁用
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("forbid")]
    public virtual Task<List<ExecResult>> ForbidAsync(IdsInput input)
    {
        // ExecActions receives the ids and Forbid as the per-id action; Task.FromResult wraps its
        // synchronous result for the async endpoint signature.
        return Task.FromResult(ExecActions(input.Ids, Forbid));
    }

    private string Forbid(long id)
    {
        // A missing id fails with Base1000 carrying the id. An already forbidden entity fails with
        // BaseBd1000 carrying its Number. Both checks run before the unit of work is created.
        var entity = InnerGetAsync(u => u.Id == id).GetAwaiter().GetResult();
        if (entity == null)
            throw Oops.Bah(BaseErrorCode.Base1000, id);
        if (entity.IsForbid)
            throw Oops.Bah(BaseErrorCode.BaseBd1000, entity.Number);

        // The hooks, the update and the commit share this unit of work, so an exception thrown by
        // either hook stops the flow before Commit.
        using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
        // Runs while the entity is still enabled and unchanged, so an override can inspect the
        // prior state or throw to cancel.
        OnBeforeForbid(entity);
        entity.IsForbid = true;
        entity.ForbiddenUserId = CurUserId;
        entity.ForbiddenUserName = CurUserName;
        // Records the acting user and local server time; Enable clears these same fields.
        entity.ForbiddenTime = DateTime.Now;
        Rep.Update(entity);
        OnAfterForbid(entity);
        uow.Commit();
        return L.Text["编码: {0} 禁用成功", entity.Number];
    }

    /// <summary>
    /// 禁用前
    /// </summary>
    /// <param name="entity"></param>
    protected virtual void OnBeforeForbid(TEntity entity)
    {
    }

    /// <summary>
    /// 禁用后
    /// </summary>
    /// <param name="entity"></param>
    protected virtual void OnAfterForbid(TEntity entity)
    {
    }

    /// <summary>
    /// 批量启用
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("enable")]
    public virtual Task<List<ExecResult>> EnableAsync(IdsInput input)
    {
        return Task.FromResult(ExecActions(input.Ids, Enable));
    }

    private string Enable(long id)
    {
        var entity = InnerGetAsync(u => u.Id == id).GetAwaiter().GetResult();
        if (entity == null)
            throw Oops.Bah(BaseErrorCode.Base1000, id);
        // Only a forbidden entity can be enabled; otherwise BaseBd1001 is thrown with its Number.
        if (!entity.IsForbid)
            throw Oops.Bah(BaseErrorCode.BaseBd1001, entity.Number);

        using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
        OnBeforeEnable(entity);
        entity.IsForbid = false;
        // Resets the audit fields written by Forbid so an enabled row carries no stale forbid
        // data.
        entity.ForbiddenUserId = null;
        entity.ForbiddenUserName = null;
        entity.ForbiddenTime = null;
        Rep.Update(entity);
        OnAfterEnable(entity);
        uow.Commit();
        return L.Text["编码: {0} 启用成功", entity.Number];
    }

    /// <summary>
    /// 启用前
    /// </summary>
    /// <param name="entity"></param>
    protected virtual void OnBeforeEnable(TEntity entity)
    {
    }

    /// <summary>
    /// 启用后
    /// </summary>
    /// <param name="entity"></param>
    protected virtual void OnAfterEnable(TEntity entity)
    {
    }

    /// <summary>
    /// 生成编码
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    protected virtual Task<string> GenerateNumberAsync(TEntity entity)
    {
        // The rule key uses the runtime type name, so for an entity of type Material it is
        // "Material_Number".
        return App.GetService<SysCodeRuleService>(ServiceProvider).GenerateNoAsync(entity.GetType().Name + "_" + nameof(entity.Number), entity);
    }

    /// <summary>
    /// 通用模式查询
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("lookupQuery")]
    public virtual async Task<SqlSugarPagedList<TLookupOutputDto>> LookupQueryAsync(TLookupInputDto input)
    {
        // Forbidden rows are always excluded, and each empty filter is skipped. Keyword matches
        // Number or Name, and the filters combine with AND. For example, Keyword "A1" with Name
        // "Bolt" returns rows whose Number or Name contains "A1" and whose Name contains "Bolt".
        // Results are sorted by Number, and `Select(..., true)` maps same-named columns into the
        // DTO.
        return await Rep.AsQueryable().Where(u => u.IsForbid == false)
            .WhereIF(!string.IsNullOrEmpty(input.Keyword), u => u.Number.Contains(input.Keyword) || u.Name.Contains(input.Keyword))
            .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.Number.Contains(input.Number))
            .WhereIF(!string.IsNullOrEmpty(input.Name), u => u.Name.Contains(input.Name))
            .OrderBy(u => u.Number)
            .Select(u => new TLookupOutputDto(), true)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 获取下拉数据
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpGet("getLookupData")]
    public async Task<object> GetLookupDataAsync([FromQuery] StringIdInput input)
    {
        // Collects the property names of one-to-many navigation columns from the entity metadata.
        var pseudoCols = Rep.Context.EntityMaintenance.GetEntityInfo<TEntity>().Columns
                .Where(u => u.Navigat != null && u.Navigat.GetNavigateType() == NavigateType.OneToMany) // 导航属性为1:N
                .Select(u => u.PropertyName)
                .ToArray();
        // Loads those child collections one level deep. The string Id goes through
        // Convert.ToInt64, and unlike the lookup query, forbidden rows are not filtered out.
        return await Rep.AsQueryable().IncludesAllFirstLayer(pseudoCols)
            .FirstAsync(u => u.Id == Convert.ToInt64(input.Id));
    }
}
