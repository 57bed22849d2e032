// Stand-in for Admin.NET.Core: the links between users and roles.
namespace Admin.NET.Core.Service;

public class SysUserRoleService
{
    private readonly SqlSugarRepository<SysUserRole> _rep;

    public SysUserRoleService(SqlSugarRepository<SysUserRole> rep)
    {
        _rep = rep;
    }

    /// <summary>Ids of the users that have the role.</summary>
    public async Task<List<long>> GetUserIdList(long roleId) =>
        await _rep.AsQueryable().Where(u => u.RoleId == roleId).Select(u => u.UserId).ToListAsync();

    /// <summary>Ids of the roles of the user.</summary>
    public async Task<List<long>> GetUserRoleIdList(long userId) =>
        await _rep.AsQueryable().Where(u => u.UserId == userId).Select(u => u.RoleId).ToListAsync();
}
