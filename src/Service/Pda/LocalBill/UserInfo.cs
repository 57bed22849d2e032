namespace Lanvirex.Application.Service.Pda.LocalBill;

/// <summary>
/// 当前用户的组织信息(本地建单按车间筛选): 组织 Id 和组织(部门)编码
/// </summary>
public static class UserInfo
{
    /// <summary>当前用户的组织 Id</summary>
    public static long OrgId => App.GetService<UserManager>()?.OrgId ?? 0;

    /// <summary>当前用户的组织(部门)编码</summary>
    public static string deptNumber => App.GetService<SqlSugarRepository<SysOrg>>()?.GetFirst(u => u.Id == OrgId)?.Code;
}
