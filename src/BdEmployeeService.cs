/*
 * Looks up the employee record bound to a user account, and uses the caller's own account when no
 * user id is given.
 */
using Furion.DatabaseAccessor;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 操作员服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "BdEmployee", Order = 100)]
public class BdEmployeeService : IDynamicApiController
{
    protected SqlSugarRepository<BdEmployee> Rep { get; set; }
    protected IServiceProvider ServiceProvider {get;}
    /// <summary>
    /// Reads the current user's UserId claim. With no claim it parses "0", and a non-numeric value
    /// makes long.Parse throw.
    /// </summary>
    protected long CurUserId { get { return long.Parse(App.User.FindFirst("UserId")?.Value ?? "0"); } }

    public BdEmployeeService(IServiceProvider serviceProvider, SqlSugarRepository<BdEmployee> rep)
    {
        ServiceProvider = serviceProvider;
        Rep = rep;
    }

    [HttpGet("getUserBindEmp")]
    public async Task<BdEmployee> GetUserBindEmp([FromQuery] long? userId)
    {
        userId ??= CurUserId;
        return await Rep.GetFirstAsync(x => x.BindUserId == userId);
    }
}
