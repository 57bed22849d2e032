/*
 * Authenticates requests from a report session cookie. The handler reads the cookie named in the
 * options, has ReportSessionService validate its value, and turns the returned session into a
 * claims principal under the "ReportSession" scheme. The extension methods register the handler on
 * an AuthenticationBuilder, optionally configuring the cookie name.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;

namespace Lanvirex.Application;

public class ReportSessionAuthDefaults
{
    public const string AuthenticationScheme = "ReportSession";
}

public class ReportSessionAuthOptions : AuthenticationSchemeOptions
{
    public string CookieName { get; set; } = "report_session_id";
}

public class ReportSessionAuthHandler : AuthenticationHandler<ReportSessionAuthOptions>
{
    private readonly ReportSessionService _reportSessionService;

    public ReportSessionAuthHandler(
        IOptionsMonitor<ReportSessionAuthOptions> options,
        Microsoft.Extensions.Logging.ILoggerFactory logger,
        System.Text.Encodings.Web.UrlEncoder encoder,
        ReportSessionService reportSessionService)
        : base(options, logger, encoder)
    {
        _reportSessionService = reportSessionService;
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var sessionId = Request.Cookies[Options.CookieName];
        // A missing, empty or whitespace-only cookie gives NoResult rather than Fail, so other
        // schemes can still authenticate the request.
        if (string.IsNullOrWhiteSpace(sessionId))
            return Task.FromResult(AuthenticateResult.NoResult());

        var session = _reportSessionService.ValidateAndGetSession(sessionId);
        // A null session means the service rejected the id, so authentication fails instead of
        // being skipped.
        if (session == null)
            return Task.FromResult(AuthenticateResult.Fail("报表会话已失效"));

        // Claim values must not be null, hence the empty-string fallbacks; AccountType is stored
        // as its integer value, e.g. "2", not its enum name.
        var claims = new List<System.Security.Claims.Claim>
        {
            new("UserId", session.UserId.ToString() ?? ""),
            new("TenantId", session.TenantId.ToString() ?? ""),
            new("Account", session.Account ?? ""),
            new("RealName", session.RealName),
            new("AccountType", ((int)session.AccountType).ToString()),
            new("OrgId", session.OrgId.ToString() ?? ""),
            new("OrgName", session.OrgName ?? ""),
            new("OrgType", session.OrgType ?? ""),
            new("TokenVersion", session.TokenVersion ?? ""),
        };

        // Giving the identity an authentication type makes IsAuthenticated true.
        var identity = new System.Security.Claims.ClaimsIdentity(claims, Scheme.Name);
        var principal = new System.Security.Claims.ClaimsPrincipal(identity);
        var ticket = new AuthenticationTicket(principal, Scheme.Name);

        return Task.FromResult(AuthenticateResult.Success(ticket));
    }
}

public static class ReportSessionAuthExtensions
{
    public static AuthenticationBuilder AddReportSessionAuth(this AuthenticationBuilder builder)
    {
        // Registers with no configuration, so the cookie name stays "report_session_id".
        return builder.AddReportSessionAuth(_ => { });
    }

    public static AuthenticationBuilder AddReportSessionAuth(this AuthenticationBuilder builder,
        Action<ReportSessionAuthOptions> options)
    {
        return builder.AddScheme<ReportSessionAuthOptions, ReportSessionAuthHandler>(
            ReportSessionAuthDefaults.AuthenticationScheme, options);
    }
}
