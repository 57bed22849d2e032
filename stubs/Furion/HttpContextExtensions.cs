// Stand-in for Furion's HttpContext extensions: the caller's IP address as IPv4.
using System.Net;
using Microsoft.AspNetCore.Http;

namespace Microsoft.AspNetCore.Http;

public static class FurionHttpContextExtensions
{
    /// <summary>The remote IPv4 address; with xff the first X-Forwarded-For address wins when present.</summary>
    public static string GetRemoteIpAddressToIPv4(this HttpContext context, bool xff = false)
    {
        if (context == null) return null;
        if (xff && context.Request.Headers.TryGetValue("X-Forwarded-For", out var fwd) && !string.IsNullOrWhiteSpace(fwd.ToString()))
            return fwd.ToString().Split(',')[0].Trim();
        var ip = context.Connection.RemoteIpAddress;
        if (ip == null) return null;
        if (IPAddress.IsLoopback(ip)) return "127.0.0.1";
        return ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4().ToString() : ip.ToString();
    }
}
