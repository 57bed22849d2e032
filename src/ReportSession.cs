/*
 * Holds one report session's user, tenant, organization and client details, cached under its
 * SessionId and returned when that id is validated.
 */
using System;
using Admin.NET.Core;

namespace Lanvirex.Application;

public class ReportSession
{
    public string SessionId { get; set; } = string.Empty;
    public long UserId { get; set; }
    public long TenantId { get; set; }
    public string Account { get; set; } = string.Empty;
    public string RealName { get; set; } = string.Empty;
    public AccountTypeEnum AccountType { get; set; }
    public long OrgId { get; set; }
    public string OrgName { get; set; }
    public string OrgType { get; set; }
    public string TokenVersion { get; set; }
    public string Ip { get; set; } = string.Empty;
    public string UserAgent { get; set; } = string.Empty;
    public DateTime CreateTime { get; set; }
    /// <summary>
    /// Stays null until the session is first validated.
    /// </summary>
    public DateTime? LastAccessTime { get; set; }
    /// <summary>
    /// Moved one hour ahead on each successful validation.
    /// </summary>
    public DateTime ExpireTime { get; set; }
}
