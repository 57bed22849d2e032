/*
 * Creates, validates and revokes cookie-based report sessions kept in the system cache.
 * CreateSession builds a ReportSession from the caller's claims and request, caches it under a
 * prefixed key for one hour and writes its id to an HttpOnly cookie. ValidateAndGetSession reads
 * that entry back by id and drops it once its ExpireTime has passed. Otherwise it slides the
 * stored expiry and the cache lifetime forward an hour and reissues the cookie. RevokeSession
 * deletes the cache entry, so later validation of that id returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DependencyInjection;
using Furion.DataEncryption;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Http;

namespace Lanvirex.Application;

public class ReportSessionService : ITransient, IPrivateDependency
{
    public const string SessionCookieName = "report_session_id";
    /// <summary>
    /// Used for both the stored ExpireTime and the cache entry lifetime.
    /// </summary>
    private const int SessionExpireHours = 1;
    /// <summary>
    /// Prefix for cache keys; the full key is this prefix plus the session id.
    /// </summary>
    private const string KeyReportSession = "report_session:";

    private readonly SysCacheService _sysCacheService;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public ReportSessionService(SysCacheService sysCacheService, IHttpContextAccessor httpContextAccessor)
    {
        _sysCacheService = sysCacheService;
        _httpContextAccessor = httpContextAccessor;
    }

    public string CreateSession(IEnumerable<Claim> claims)
    {
        var claimList = claims.ToList();
        var userId = claimList.FirstOrDefault(c => c.Type == ClaimConst.UserId)?.Value;
        // Only the user id is required; a blank value stops creation, and a non-numeric one makes
        // long.Parse below throw.
        if (string.IsNullOrWhiteSpace(userId))
            throw Oops.Oh("用户信息缺失");

        // Joins the 32-hex-digit GUID with an MD5 digest of the user id and current ticks.
        var sessionId = $"{Guid.NewGuid():N}{MD5Encryption.Encrypt($"{userId}_{DateTime.Now.Ticks}")}";
        var ip = _httpContextAccessor.HttpContext?.GetRemoteIpAddressToIPv4(true) ?? string.Empty;
        var ua = _httpContextAccessor.HttpContext?.Request.Headers.UserAgent.ToString() ?? string.Empty;
        // Other claims are optional: unparsable numbers fall back to 0 (NormalUser for account
        // type) and missing strings to empty.
        var session = new ReportSession
        {
            SessionId = sessionId,
            UserId = long.Parse(userId),
            TenantId = long.TryParse(claimList.FirstOrDefault(c => c.Type == ClaimConst.TenantId)?.Value, out var t) ? t : 0L,
            Account = claimList.FirstOrDefault(c => c.Type == ClaimConst.Account)?.Value ?? string.Empty,
            RealName = claimList.FirstOrDefault(c => c.Type == ClaimConst.RealName)?.Value ?? string.Empty,
            AccountType = long.TryParse(claimList.FirstOrDefault(c => c.Type == ClaimConst.AccountType)?.Value, out var accountType)
                ? (AccountTypeEnum)accountType : AccountTypeEnum.NormalUser,
            OrgId = long.TryParse(claimList.FirstOrDefault(c => c.Type == ClaimConst.OrgId)?.Value, out var orgId) ? orgId : 0L,
            OrgName = claimList.FirstOrDefault(c => c.Type == ClaimConst.OrgName)?.Value ?? string.Empty,
            OrgType = claimList.FirstOrDefault(c => c.Type == ClaimConst.OrgType)?.Value ?? string.Empty,
            TokenVersion = claimList.FirstOrDefault(c => c.Type == ClaimConst.TokenVersion)?.Value ?? string.Empty,
            Ip = ip,
            UserAgent = ua,
            CreateTime = DateTime.Now,
            ExpireTime = DateTime.Now.AddHours(SessionExpireHours),
            LastAccessTime = null
        };

        var key = $"{KeyReportSession}{sessionId}";
        _sysCacheService.Set(key, session, TimeSpan.FromHours(SessionExpireHours));

        var response = _httpContextAccessor.HttpContext;
        response?.Response.Cookies.Append(SessionCookieName, sessionId, new Microsoft.AspNetCore.Http.CookieOptions
        {
            HttpOnly = true,
            SameSite = Microsoft.AspNetCore.Http.SameSiteMode.Lax
        });

        return sessionId;
    }

    public ReportSession? ValidateAndGetSession(string? sessionId)
    {
        if (string.IsNullOrWhiteSpace(sessionId))
            return null;

        var key = KeyReportSession + sessionId;
        var session = _sysCacheService.Get<ReportSession>(key);
        if (session == null)
            return null;

        // Checked in addition to the cache lifetime; an expired entry is removed so that id no
        // longer resolves.
        if (session.ExpireTime <= DateTime.Now)
        {
            _sysCacheService.Remove(key);
            return null;
        }

        var response = _httpContextAccessor.HttpContext;
        var ip = response?.GetRemoteIpAddressToIPv4(true) ?? string.Empty;
        var ua = response?.Request.Headers.UserAgent.ToString() ?? string.Empty;

        // Sliding expiry: a session created at 10:00 and validated at 10:30 now expires at 11:30
        // instead of 11:00.
        session.ExpireTime = DateTime.Now.AddHours(SessionExpireHours);
        session.LastAccessTime = DateTime.Now;
        _sysCacheService.Set(key, session, TimeSpan.FromHours(SessionExpireHours));

        response?.Response.Cookies.Append(SessionCookieName, sessionId, new Microsoft.AspNetCore.Http.CookieOptions
        {
            HttpOnly = true,
            SameSite = Microsoft.AspNetCore.Http.SameSiteMode.Lax
        });

        return session;
    }

    public void RevokeSession(string sessionId)
    {
        // Removes only the cached entry; the client's cookie remains but no longer resolves to a
        // session.
        var key = KeyReportSession + sessionId;
        _sysCacheService.Remove(key);
    }
}
