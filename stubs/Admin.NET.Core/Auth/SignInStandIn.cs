// Stand-in for Admin.NET.Core: sign-in is not rebuilt; this scheme signs every request in as the one user named in appsettings ("SignInUser").
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Admin.NET.Core;

/// <summary>The one user (and its tenant, org and role) every request is signed in as.</summary>
public sealed class SignInUserOptions
{
    public long UserId { get; set; }
    public string Account { get; set; }
    public string RealName { get; set; }
    public AccountTypeEnum AccountType { get; set; } = AccountTypeEnum.SuperAdmin;
    public long TenantId { get; set; }
    public long OrgId { get; set; }
    public string OrgName { get; set; }
    public long RoleId { get; set; }
    public string RoleName { get; set; }
}

/// <summary>Authentication scheme that signs every request in as the configured user.</summary>
public sealed class SignInStandInHandler : AuthenticationHandler<AuthenticationSchemeOptions>
{
    public const string SchemeName = "SignInStandIn";

    private readonly SignInUserOptions _user;

    public SignInStandInHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder,
        IOptions<SignInUserOptions> user) : base(options, logger, encoder)
    {
        _user = user.Value;
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var principal = new ClaimsPrincipal(UserClaims.Identity(_user.UserId, _user.TenantId, _user.Account, _user.RealName,
            _user.AccountType, _user.OrgId, _user.OrgName, Scheme.Name));
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, Scheme.Name)));
    }
}

public static class UserClaims
{
    /// <summary>The claims of a user, per ClaimConst.</summary>
    public static ClaimsIdentity Identity(long userId, long? tenantId, string account, string realName, AccountTypeEnum accountType,
        long orgId, string orgName, string authenticationType)
    {
        return new ClaimsIdentity(new[]
        {
            new Claim(ClaimConst.UserId, userId.ToString()),
            new Claim(ClaimConst.TenantId, tenantId?.ToString() ?? ""),
            new Claim(ClaimConst.Account, account ?? ""),
            new Claim(ClaimConst.RealName, realName ?? ""),
            new Claim(ClaimConst.AccountType, ((int)accountType).ToString()),
            new Claim(ClaimConst.OrgId, orgId.ToString()),
            new Claim(ClaimConst.OrgName, orgName ?? ""),
        }, authenticationType);
    }

    /// <summary>A request context signed in as the user, for work run outside a request.</summary>
    public static HttpContext ToHttpContext(this SysUser user)
    {
        return new DefaultHttpContext
        {
            User = new ClaimsPrincipal(Identity(user.Id, user.TenantId, user.Account, user.RealName, user.AccountType,
                user.OrgId, user.SysOrg?.Name, SignInStandInHandler.SchemeName)),
        };
    }
}

/// <summary>Seed rows of the configured user: its tenant, org, role, the user itself and the tenant's super-admin.</summary>
public sealed class SignInUserSeedData : ISqlSugarEntitySeedData<SysTenant>, ISqlSugarEntitySeedData<SysOrg>,
    ISqlSugarEntitySeedData<SysRole>, ISqlSugarEntitySeedData<SysUser>, ISqlSugarEntitySeedData<SysUserRole>
{
    private readonly SignInUserOptions _user = App.Configuration.GetSection("SignInUser").Get<SignInUserOptions>() ?? new SignInUserOptions();

    IEnumerable<SysTenant> ISqlSugarEntitySeedData<SysTenant>.HasData()
    {
        var main = App.Configuration.GetSection("DbConnection").Get<DbConnectionOptions>().ConnectionConfigs
            .First(u => u.ConfigId?.ToString() == SqlSugarConst.MainConfigId);
        return new[]
        {
            new SysTenant { Id = _user.TenantId, OrgId = _user.OrgId, UserId = _user.UserId, TenantType = TenantTypeEnum.Id,
                DbType = main.DbType, Connection = main.ConnectionString, ConfigId = SqlSugarConst.MainConfigId },
        };
    }

    IEnumerable<SysOrg> ISqlSugarEntitySeedData<SysOrg>.HasData() =>
        new[] { new SysOrg { Id = _user.OrgId, Pid = 0, Name = _user.OrgName, Code = _user.OrgId.ToString(), TenantId = _user.TenantId } };

    IEnumerable<SysRole> ISqlSugarEntitySeedData<SysRole>.HasData() =>
        new[] { new SysRole { Id = _user.RoleId, Name = _user.RoleName, Code = "sys_admin", TenantId = _user.TenantId } };

    IEnumerable<SysUser> ISqlSugarEntitySeedData<SysUser>.HasData() =>
        new[]
        {
            new SysUser { Id = _user.UserId, Account = _user.Account, RealName = _user.RealName, NickName = _user.RealName,
                AccountType = _user.AccountType, OrgId = _user.OrgId, TenantId = _user.TenantId },
            // The tenant's super-admin (as the framework seeds it), whom jobs done for a tenant sign in as.
            new SysUser { Id = 1300000000121, Account = "superadmin", RealName = "超级管理员", NickName = "超级管理员",
                AccountType = AccountTypeEnum.SuperAdmin, OrgId = _user.OrgId, TenantId = _user.TenantId },
        };

    IEnumerable<SysUserRole> ISqlSugarEntitySeedData<SysUserRole>.HasData() =>
        new[] { new SysUserRole { Id = _user.UserId, UserId = _user.UserId, RoleId = _user.RoleId } };
}
