/*
 * Manages the material group tree. Add, update and delete hooks guard code uniqueness and tree
 * shape, and extra endpoints serve lookup search, single-record lookup and the whole tree. Update
 * and delete both rely on GetChildIdListWithSelfById, which gathers a group and its descendants
 * through the Pid link; the hooks block on it synchronously. Deleting a group removes its whole
 * subtree, but only when no material belongs to any group in it.
 */
using Admin.NET.Core;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 物料分组服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "BdMaterialGroup", Order = 100)]
public class BdMaterialGroupService : LanvirexBaseService<BdMaterialGroup>, IDynamicApiController, ITransient, IPrivateDependency, ILookup<LookupInput, LookupOutput>
{
    public BdMaterialGroupService(IServiceProvider serviceProvider, SqlSugarRepository<BdMaterialGroup> rep) : base(serviceProvider, rep)
    {
    }

    protected override void OnBeforeAdd(BdMaterialGroup entity)
    {
        base.OnBeforeAdd(entity);

        // 编码已存在则抛出异常
        if (Rep.IsAny(u => u.Number == entity.Number && u.Id != entity.Id))
        {
            throw Oops.Bah(BaseErrorCode.BaseBd1002, entity.Number);
        }
    }

    protected override void OnBeforeUpdate(BdMaterialGroup entity)
    {
        base.OnBeforeUpdate(entity);

        // 编码已存在则抛出异常
        if (Rep.IsAny(u => u.Number == entity.Number && u.Id != entity.Id))
        {
            throw Oops.Bah(BaseErrorCode.BaseBd1003, entity.Number);
        }

        // Pid 0 marks a root group, so only a nonzero parent has to exist.
        if (entity.Pid != 0)
        {
            var parentMaterialGroup = Rep.GetFirst(u => u.Id == entity.Pid);

            if (parentMaterialGroup == null)
            {
                throw Oops.Bah(BdErrorCode.BdMaterialGroup1002, entity.Pid);
            }
        }

        if (entity.Id == entity.Pid)
        {
            throw Oops.Bah(BdErrorCode.BdMaterialGroup1003);
        }

        // Rejects moving a group under any of its own descendants, which would form a cycle. For
        // example, with A above B above C, setting A's parent to C fails because C is in A's
        // subtree list.
        var lstChildGroupId = GetChildIdListWithSelfById(entity.Id).GetAwaiter().GetResult();
        if (lstChildGroupId.Contains(entity.Pid))
        {
            throw Oops.Bah(BdErrorCode.BdMaterialGroup1004);
        }
    }

    protected override void OnBeforeDelete(BdMaterialGroup entity)
    {
        base.OnBeforeDelete(entity);

        var childGroupIds = GetChildIdListWithSelfById(entity.Id).GetAwaiter().GetResult();
        var materialRep = ServiceProvider.GetService<SqlSugarRepository<BdMaterial>>();
        // Any material in any group of the subtree blocks the whole delete.
        if (materialRep.IsAny(u => childGroupIds.Contains(u.MaterialGroupId.Value)))
        {
            throw Oops.Bah(BdErrorCode.BdMaterialGroup1001, entity.Number);
        }
        // Deletes the whole subtree, the group included, in one statement.
        Rep.AsDeleteable().Where(o => childGroupIds.Contains(o.Id)).ExecuteCommand();
    }

    protected override string GetDeleteSuccessMsg(BdMaterialGroup entity)
    {
        return L.Text["编码: {0} 删除成功", entity.Number];
    }

    [HttpPost("lookupQuery")]
    public async Task<SqlSugarPagedList<LookupOutput>> LookupQueryAsync(LookupInput input)
    {
        // Each non-empty filter adds a substring match. Keyword matches either number or name,
        // while Number and Name each match only their own column; the result is then ordered and
        // paged.
        return await Rep.AsQueryable()
            .WhereIF(!string.IsNullOrEmpty(input.Keyword), u => u.Number.Contains(input.Keyword!) || u.Name.Contains(input.Keyword!))
            .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.Number.Contains(input.Number!))
            .WhereIF(!string.IsNullOrEmpty(input.Name), u => u.Name.Contains(input.Name!))
            .OrderBuilder(input)
            .Select(u => new LookupOutput())
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    [HttpGet("getLookupData")]
    public async Task<object> GetLookupDataAsync([FromQuery] StringIdInput input)
    {
        // Collects navigation property names except one-to-many ones, so child collections are not
        // loaded with the single record.
        var allNavColumns = Rep.Context.EntityMaintenance.GetEntityInfo<BdMaterialGroup>().Columns
            .Where(u => u.Navigat != null && u.Navigat.GetNavigateType() != NavigateType.OneToMany)
            .Select(u => u.PropertyName).ToArray();
        return await Rep.AsQueryable()
            .IncludesAllFirstLayer(allNavColumns)
            .FirstAsync(u => u.Id == Convert.ToInt64(input.Id));
    }

    [HttpGet("list")]
    public async Task<List<BdMaterialGroup>> GetList()
    {
        // Builds the tree from the roots with Pid 0, with groups ordered by number ascending.
        return await Rep.AsQueryable()
            .OrderBy(u => u.Number, OrderByType.Asc)
            .ToTreeAsync(u => u.Children,
            u => u.Pid,
            0
            );
    }

    [NonAction]
    public async Task<List<long>> GetChildIdListWithSelfById(long pid)
    {
        return (await Rep.AsQueryable().ToChildListAsync(u => u.Pid, pid)).Select(u => u.Id).ToList();
    }

}
