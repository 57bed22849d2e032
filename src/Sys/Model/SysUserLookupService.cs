using Admin.NET.Core;

namespace Lanvirex.Application.Sys.Model;

/// <summary>Pick list of the system users (account as number, real name as name), used by SysUserModel.</summary>
public class SysUserLookupService : ITransient
{
    private readonly SqlSugarRepository<SysUser> _rep;

    public SysUserLookupService(SqlSugarRepository<SysUser> rep)
    {
        _rep = rep;
    }

    /// <summary>Enabled users matching the keyword, account or name; of the given tenant when UseGivenTenantId.</summary>
    public async Task<SqlSugarPagedList<SysUserLookupOutput>> LookupQueryAsync(SysUserLookupInput input)
    {
        return await _rep.AsQueryable()
            .Where(u => u.Status == StatusEnum.Enable)
            .WhereIF(input.UseGivenTenantId, u => u.TenantId == input.TenantId)
            .WhereIF(!string.IsNullOrEmpty(input.Keyword), u => u.Account.Contains(input.Keyword) || u.RealName.Contains(input.Keyword))
            .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.Account.Contains(input.Number))
            .WhereIF(!string.IsNullOrEmpty(input.Name), u => u.RealName.Contains(input.Name))
            .OrderBuilder(input, "", "Id", false)
            .Select(u => new SysUserLookupOutput { Id = u.Id, Account = u.Account, RealName = u.RealName })
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>The picked user.</summary>
    public async Task<object> GetLookupDataAsync(StringIdInput input)
    {
        var id = Convert.ToInt64(input.Id);
        return await _rep.AsQueryable().Select(u => new SysUserLookupOutput { Id = u.Id, Account = u.Account, RealName = u.RealName }).FirstAsync(u => u.Id == id);
    }
}
