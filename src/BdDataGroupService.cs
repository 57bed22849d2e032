/*
 * Maintains data groups, which are trees of nodes partitioned by GroupKey, through the base
 * service's add, update and delete hooks, and exposes lookup, detail and tree queries. Every rule
 * and query is scoped to one GroupKey, so Number uniqueness and parent links only count within the
 * same group. Update and delete both rely on GetChildIdListWithSelfById to collect a node's
 * subtree. Delete refuses to run while rows of the bound business table still reference any node
 * in that subtree, and otherwise removes the whole subtree in one command.
 */
using Lanvirex.Application.ErrorCodes;
using System.Linq.Expressions;

namespace Lanvirex.Application;

/// <summary>
/// 数据分组服务 🧩
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "BdDataGroup", Order = 100)]
public class BdDataGroupService : LanvirexBaseService<BdDataGroup>, ILookup<BdDataGroupLookupInput, LookupOutput>
{
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <param name="rep"></param>
    public BdDataGroupService(IServiceProvider serviceProvider, SqlSugarRepository<BdDataGroup> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// Number must be unique within the same GroupKey, and the entity's own Id is excluded from the
    /// check.
    /// </summary>
    protected override void OnBeforeAdd(BdDataGroup entity)
    {
        base.OnBeforeAdd(entity);

        // 验证编码唯一性
        if (Rep.IsAny(u => u.GroupKey == entity.GroupKey && u.Number == entity.Number && u.Id != entity.Id))
            throw Oops.Bah(BaseErrorCode.BaseBd1002, entity.Number);
    }

    /// <summary>
    /// Checks run in this order: unique Number, an existing parent in the same group, not its own
    /// parent, and not a parent taken from its own subtree.
    /// </summary>
    protected override void OnBeforeUpdate(BdDataGroup entity)
    {
        base.OnBeforeUpdate(entity);

        // 验证编码唯一性
        if (Rep.IsAny(u => u.GroupKey == entity.GroupKey && u.Number == entity.Number && u.Id != entity.Id))
            throw Oops.Bah(BaseErrorCode.BaseBd1003, entity.Number);

        // 验证父节点不能自己以及后代
        if (entity.Pid != 0)
        {
            // A Pid of 0 marks a root, so only non-zero parents are looked up, and only inside the
            // same GroupKey.
            var pidInfo = Rep.GetFirst(u => u.GroupKey == entity.GroupKey && u.Id == entity.Pid);
            if (pidInfo == null)
            {
                throw Oops.Bah(BdErrorCode.BdDataGroup1002, entity.Pid);
            }
        }
        // This case also appears in the subtree below because that list includes the node itself,
        // but checking it here first gives the more specific error.
        if (entity.Id == entity.Pid)
        {
            throw Oops.Bah(BdErrorCode.BdDataGroup1003);

        }
        // For example, if node 5 has child 8 and the update sets 5's Pid to 8, the list {5, 8}
        // contains 8 and the update is rejected, which prevents a cycle.
        var groupIds = GetChildIdListWithSelfById(entity.GroupKey, entity.Id).GetAwaiter().GetResult();
        if (groupIds.Contains(entity.Pid))
        {
            throw Oops.Bah(BdErrorCode.BdDataGroup1004);
        }
    }

    /// <summary>
    /// Deletes the node together with all its descendants, after checking that none of them is
    /// still used by the business entity registered for this GroupKey.
    /// </summary>
    protected override void OnBeforeDelete(BdDataGroup entity)
    {
        base.OnBeforeDelete(entity);

        // The list includes the node itself, so deleting node 5 with children 8 and 9 gives {5, 8,
        // 9}.
        var childGroupIds = GetChildIdListWithSelfById(entity.GroupKey, entity.Id).GetAwaiter().GetResult();
        // Only group keys found in EntityTypeNames are checked for usage. For other keys the
        // subtree is deleted without any reference check.
        if (SqlSugarExtension.EntityTypeNames.ContainsKey(entity.GroupKey))
        {
            var groupModelType = Type.GetType(SqlSugarExtension.EntityTypeNames[entity.GroupKey])!;
            var groupEntityInfo = Rep.Context.EntityMaintenance.GetEntityInfo(groupModelType);
            var dataGroupCol = groupEntityInfo.Columns.FirstOrDefault(u => u.UnderType == typeof(BdDataGroup));
            if (dataGroupCol != null)
            {
                // The navigation's name is the foreign-key property on the business entity, and
                // its database column is what the raw filter needs.
                var dataCol = groupEntityInfo.Columns.First(u => u.PropertyName == dataGroupCol!.Navigat!.GetName()).DbColumnName;
                // With the ids above, the condition becomes "col in (5,8,9)", so any row pointing
                // into the subtree blocks the delete.
                if (Rep.Context.Queryable<object>().AS(groupEntityInfo.DbTableName).Where(dataCol + " in (" + string.Join(",", childGroupIds) + ")").Any())
                {
                    throw Oops.Bah(BdErrorCode.BdDataGroup1001, entity.Number);
                }
            }
        }

        // This removes the entire subtree and not only the entity passed in, still limited to the
        // same GroupKey.
        Rep.AsDeleteable()
            .Where(o => o.GroupKey == entity.GroupKey && childGroupIds.Contains(o.Id))
            .ExecuteCommand();
    }

    protected override string GetDeleteSuccessMsg(BdDataGroup entity)
    {
        return L.Text["编码: {0} 删除成功", entity.Number];
    }


    /// <summary>
    /// GroupKey is always applied. Keyword matches Number or Name, and Number and Name filters are
    /// added only when they are non-empty.
    /// </summary>
    [HttpPost("lookupQuery")]
    public async Task<SqlSugarPagedList<LookupOutput>> LookupQueryAsync(BdDataGroupLookupInput input)
    {
        var query = Rep.AsQueryable()
            .Where(u => u.GroupKey == input.GroupKey)
            .WhereIF(!string.IsNullOrEmpty(input.Keyword), u => u.Number.Contains(input.Keyword) || u.Name.Contains(input.Keyword))
            .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.Number.Contains(input.Number))
            .WhereIF(!string.IsNullOrEmpty(input.Name), u => u.Name.Contains(input.Name))
            .OrderBuilder(input)
            .Select(u => new LookupOutput(), true);
        // The page and page size come from the input.
        return await query.ToPagedListAsync(input.Page, input.PageSize);
    }

    [HttpGet("getLookupData")]
    public async Task<dynamic> GetLookupDataAsync([FromQuery] StringIdInput input)
    {

        // Only navigations that are not one-to-many are loaded, so child collections are left out
        // of the detail result.
        var navigations = Rep.Context.EntityMaintenance.GetEntityInfo<BdDataGroup>().Columns
             .Where(u => u.Navigat != null && !(u.Navigat.GetNavigateType() == NavigateType.OneToMany))
             .Select(u => u.PropertyName).ToArray();
        // The string Id is converted with Convert.ToInt64, so a non-numeric value throws before
        // the query runs.
        return await Rep.AsQueryable().IncludesAllFirstLayer(navigations).FirstAsync(u => u.Id == Convert.ToInt64(input.Id));
    }


    /// <summary>
    /// 获取all,包含父节点.
    /// </summary>
    /// <param name="groupKey"></param>
    /// <returns></returns>
    [HttpGet("list")]
    public async Task<List<BdDataGroup>> GetList(string groupKey)
    {
        // Nodes are sorted by Number and then assembled into a tree whose roots have Pid 0.
        return await Rep.AsQueryable().Where(u => u.GroupKey == groupKey).OrderBy(u=>u.Number)
             .ToTreeAsync(u => u.Children, u => u.Pid, 0);
    }

    /// <summary>
    /// 获取所有children节点+自身,非真树数据
    /// </summary>
    /// <param name="groupKey"></param>
    /// <param name="pid"></param>
    /// <returns></returns>
    [NonAction]
    public async Task<List<long>> GetChildIdListWithSelfById(string groupKey, long pid)
    {
        // The final true includes the starting node in the result. This is a flat list of ids, not
        // a tree.
        var data = await Rep.AsQueryable().Where(u => u.GroupKey == groupKey).ToChildListAsync(u => u.Pid, pid, true);
        return data.Select(u => u.Id).ToList();
    }
}
