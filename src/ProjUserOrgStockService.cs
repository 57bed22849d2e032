/*
 * Reads and rewrites user-to-organization links stored as ProjUserOrg rows. GetUserOrgStock
 * returns the linked ids; SaveUserOrgStock replaces a user's links by deleting them and inserting
 * the new positive ids; GetUserOrgStockWithInfo, not exposed as an action, joins links to
 * BdOrganization records and can return a placeholder.
 */
using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

/// <summary>
/// 授权仓库服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Order = 100, Name = "ProjUserOrgStock")]
public class ProjUserOrgStockService : IDynamicApiController, ITransient, IPrivateDependency
{
    public SqlSugarRepository<ProjUserOrg> UserOrgRep { get; }
    public SqlSugarRepository<BdStock> StockRep { get; }

    protected IServiceProvider ServiceProvider { get; }

    public ProjUserOrgStockService(IServiceProvider serviceProvider)
    {
        UserOrgRep = serviceProvider.GetService<SqlSugarRepository<ProjUserOrg>>();
        StockRep = serviceProvider.GetService<SqlSugarRepository<BdStock>>();
        ServiceProvider = serviceProvider;
    }

    /// <summary>
    /// 查询用户对应的授权仓库列表
    /// </summary>
    /// <param name="userId">用户ID</param>
    /// <returns></returns>
    [HttpGet("getUserOrgStock")]
    public async Task<ProjUserOrgStockOutput> GetUserOrgStock([FromQuery] long userId)
    {
        // A user with no links gets an empty OrgIds list, not null.
        var userOrgs = await UserOrgRep.GetListAsync(u => u.UserId == userId);
        return new ProjUserOrgStockOutput
        { OrgIds = userOrgs.Select(u => u.OrgId).ToList() };
    }

    /// <summary>
    /// 保存用户对应的仓库
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("saveUserOrgStock"), UnitOfWork]
    public async Task SaveUserOrgStock(ProjUserOrgStockInput input)
    {
        // OrgIds must not be null; ids of zero or below are dropped, so [3, 0, -1, 3] becomes [3,
        // 3], duplicates kept.
        var orgIds = input.OrgIds.Where(u => u > 0).ToList();
        // Deleting first makes the new list replace the old one entirely; an empty list leaves the
        // user with no links.
        await UserOrgRep.DeleteAsync(u => u.UserId == input.UserId);
        await UserOrgRep.InsertRangeAsync(orgIds.Select(u => new ProjUserOrg()
        { UserId = input.UserId, OrgId = u }).ToList());
    }

    [NonAction]
    public async Task<ProjUserOrgStockOutput2> GetUserOrgStockWithInfo(long userId, bool returnFakeIfNoData = false)
    {
        // The inner join drops links whose OrgId has no matching organization row.
        var orgs = await UserOrgRep.AsQueryable().InnerJoin<BdOrganization>((t1, t2) => t1.OrgId == t2.Id)
            .Where((t1, t2) => t1.UserId == userId)
            .Select((t1, t2) => t2)
            .ToListAsync();
        // The placeholder with Id -1 appears only when the flag is set and the join found nothing.
        if (returnFakeIfNoData&&orgs.Count == 0)
        {
            orgs.Add(new BdOrganization()
            {
                Id = -1, Number = "NoData", Name = "NoData", EsNumber = "NoData"
            });
        }

        return new ProjUserOrgStockOutput2()
        { Orgs = orgs };
    }
}
