/*
 * Maintains a tree of document groups whose parent link is Pid, with 0 marking a root and IsLeaf
 * marking groups that hold documents. The add, update and delete hooks check number uniqueness,
 * parent validity, cycles and EngDocument references before the base service writes.
 * GetChildIdListWithSelfById supplies a node's subtree ids, so the same subtree drives cycle
 * detection and cascade deletion. GetList returns the whole set as a nested tree.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.Localization;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 资料组服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "EngDocumentGroup", Order = 100)]
public class EngDocumentGroupService(IServiceProvider serviceProvider, SqlSugarRepository<EngDocumentGroup> rep) : LanvirexBaseService<EngDocumentGroup>(serviceProvider, rep), IDynamicApiController, ITransient
{
    protected override void OnBeforeAdd(EngDocumentGroup entity)
    {
        base.OnBeforeAdd(entity);

        // Excluding the entity's own Id keeps this check valid even if an Id is already set.
        var isExist = Rep.IsAny(u => u.Number == entity.Number && u.Id != entity.Id);
        if (isExist)
            throw Oops.Bah(ErrorCodes.BaseErrorCode.BaseBd1002, entity.Number);

        // Only a non-leaf group may have children, so an existing leaf cannot be chosen as parent.
        if (entity.Pid != 0)
        {
            var pEntity = Rep.GetFirst(u => u.Id == entity.Pid) ?? throw Oops.Bah(ErrorCodes.EngErrorCode.EngDocumentGroup1002, entity.Pid);
            if (pEntity.IsLeaf)
                throw Oops.Bah(ErrorCodes.EngErrorCode.EngDocumentGroup1005);
        }

        // Module and NameRule apply only to leaf groups, so they are nulled for any other group
        // before saving.
        if (entity.IsLeaf == false)
        {
            entity.Module = null;
            entity.NameRule = null;
        }
    }

    protected override void OnBeforeUpdate(EngDocumentGroup entity)
    {
        base.OnBeforeUpdate(entity);
        var isExist = Rep.IsAny(u => u.Number == entity.Number && u.Id != entity.Id);
        if (isExist)
            throw Oops.Bah(ErrorCodes.BaseErrorCode.BaseBd1003, entity.Number);

        // Whether any EngDocument points at this group is computed once and used twice: it locks
        // NameRule and it stops the group from becoming non-leaf.
        var isUsed = Rep.Context.Queryable<EngDocument>().Any(u => u.DocumentGroupId == entity.Id);
        var dbEntity = Rep.GetFirst(u => u.Id == entity.Id);
        // The stored NameRule is compared with the incoming one, so a group that already has
        // documents cannot change its naming rule.
        if (isUsed && dbEntity.NameRule != entity.NameRule)
        {
            throw Oops.Bah(ErrorCodes.EngErrorCode.EngDocumentGroup1008, entity.Number);
        }

        if (entity.Pid != 0)
        {
            var pEntity = Rep.GetFirst(u => u.Id == entity.Pid);
            if (pEntity == null)
                throw Oops.Bah(ErrorCodes.EngErrorCode.EngDocumentGroup1002, entity.Pid);
            if (entity.Id == entity.Pid)
                throw Oops.Bah(ErrorCodes.EngErrorCode.EngDocumentGroup1003);
            if (pEntity.IsLeaf)
                throw Oops.Bah(ErrorCodes.EngErrorCode.EngDocumentGroup1005);
        }

        // The hook is synchronous, so the async subtree lookup is blocked on. If group 1 has child
        // 2 and 2 has child 3, moving 1 under 3 fails because 3 is in 1's subtree {1, 2, 3}.
        var childGroupTreeIds = GetChildIdListWithSelfById(entity.Id).GetAwaiter().GetResult();
        if (childGroupTreeIds.Contains(entity.Pid))
        {
            throw Oops.Bah(ErrorCodes.EngErrorCode.EngDocumentGroup1004);
        }

        // A group with child groups cannot become a leaf, and a group with documents cannot stop
        // being one.
        if (entity.IsLeaf == true)
        {
            var hasChild = Rep.AsQueryable().Any(u => u.Pid == entity.Id);
            if (hasChild)
            {
                throw Oops.Bah(ErrorCodes.EngErrorCode.EngDocumentGroup1006);
            }
        }
        else
        {
            if (isUsed)
            {
                throw Oops.Bah(ErrorCodes.EngErrorCode.EngDocumentGroup1007);
            }
        }

        if (entity.IsLeaf == false)
        {
            entity.Module = null;
            entity.NameRule = null;
        }
    }

    protected override void OnBeforeDelete(EngDocumentGroup entity)
    {
        base.OnBeforeDelete(entity);
        // The subtree includes the group itself, so documents on the group or on any descendant
        // block the delete.
        var childGroupIds = GetChildIdListWithSelfById(entity.Id).GetAwaiter().GetResult();
        var isRef = Rep.Context.Queryable<EngDocument>().Where(u => childGroupIds.Contains(u.DocumentGroupId)).Any();
        if (isRef)
        {
            throw Oops.Bah(ErrorCodes.EngErrorCode.EngDocumentGroup1001, entity.Number);
        }

        // Every descendant group row is removed together with the group itself.
        Rep.AsDeleteable().Where(o => childGroupIds.Contains(o.Id)).ExecuteCommand();
    }

    protected override string GetDeleteSuccessMsg(EngDocumentGroup entity)
    {
        return L.Text["编码: {0} 删除成功", entity.Number];
    }

    /// <summary>
    /// 获取所有资料组
    /// </summary>
    /// <returns></returns>
    [HttpGet("list")]
    public async Task<List<EngDocumentGroup>> GetList()
    {
        // Rows are sorted by Number first, then nested through Children starting from roots whose
        // Pid is 0.
        return await Rep.AsQueryable()
            .OrderBy(u => u.Number)
            .ToTreeAsync(u => u.Children, u => u.Pid, 0);
    }

    /// <summary>
    /// 根据父节点查询所有子节点id集合
    /// 包含自身
    /// </summary>
    [NonAction]
    public async Task<List<long>> GetChildIdListWithSelfById(long pid)
    {
        // The true flag keeps the starting node in the result, so a group with no children yields
        // only its own id.
        return (await Rep.AsQueryable().ToChildListAsync(u => u.Pid, pid, true)).Select(u => u.Id).ToList();
    }
}
