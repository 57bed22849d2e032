// Stand-in for Admin.NET.Core: action attributes the program puts on its services.
using Furion.DataEncryption;
using Furion.JsonSerialization;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Admin.NET.Core;

/// <summary>
/// A request repeated by the same user with the same path and arguments within IntervalTime
/// seconds gets the first request's response again, without running the action.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class IdempotentAttribute : Attribute, IAsyncActionFilter
{
    /// <summary>Seconds a response is given again.</summary>
    public int IntervalTime { get; set; } = 5;

    public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        var http = context.HttpContext;
        var cache = http.RequestServices.GetRequiredService<SysCacheService>();
        var request = $"{http.User?.FindFirst(ClaimConst.UserId)?.Value}|{http.Request.Method}|{http.Request.Path}{http.Request.QueryString}|{JSON.Serialize(context.ActionArguments)}";
        var key = "idempotent:" + MD5Encryption.Encrypt(request);
        var earlier = cache.Get<IActionResult>(key);
        if (earlier != null)
        {
            context.Result = earlier;
            return;
        }
        var executed = await next();
        if (executed.Exception == null && executed.Result != null)
            cache.Set(key, executed.Result, TimeSpan.FromSeconds(IntervalTime));
    }
}

/// <summary>Leaves the action out of request logging (no request log is kept by this stand-in).</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class SuppressMonitorAttribute : Attribute
{
}
