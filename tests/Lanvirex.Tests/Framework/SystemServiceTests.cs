/*
 * Covers the system services through the HTTP client and, where needed, through the app's services
 * directly. These are server-sent event streams, sign-in by report session cookie, handheld
 * local-bill settings, bill parameter logs and PDA address settings. Rows that no route creates
 * are written straight into the store through Db. The report session test builds its own
 * HttpContext per sign-in, so it runs the authentication scheme without a request.
 */
using Admin.NET.Core;
using Furion.FriendlyException;
using Lanvirex.Application;
using Lanvirex.Core.Entity.Pda.Erp;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Xunit;

namespace Lanvirex.Tests.Framework;

/// <summary>The system services beside the base services: SSE, report session sign-in, handheld settings and logs, system info.</summary>
public class SystemServiceTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// Resolved from the root provider on each use and used to insert and count rows directly.
    /// </summary>
    private ISqlSugarClient Db => app.Services.GetRequiredService<ISqlSugarClient>();

    [Fact]
    public async Task SseStreamsTheConnectionAndTheSyncCheckOfALocalBill()
    {
        // GetStringAsync reads until the stream ends, so the whole event text is checked at once.
        var connect = await app.Client.GetStringAsync("/api/sse/sseGet/c0");
        Assert.Contains("event: connected", connect);
        Assert.Contains("\"id\":\"c0\"", connect);

        var tranId = (long)(await app.PostAsync("pdaModel/create?key=_StkOutStock")).Result["tranId"];
        var sync = await app.Client.GetStringAsync($"/api/sse/syncInv/_StkOutStock/{tranId}/c1");
        // Carriage returns are dropped so the checks match whatever line endings the stream
        // writes. A fresh bill gives a checking event and then an end event.
        Assert.Contains("event: get\ndata: 正在检查单据", sync.Replace("\r", ""));
        Assert.Contains("event: end\ndata: 没有可提交的数据", sync.Replace("\r", ""));
        // Tran id 1 names no open bill, so the stream carries Pda1004.
        Assert.Contains("Pda1004", await app.Client.GetStringAsync("/api/sse/syncInv/_StkOutStock/1/c2"));
        // Once the streams have ended, no client is left connected.
        Assert.Equal(0, (int)(await app.GetAsync("sse/clients")).Result["data"]["count"]);
    }

    [Fact]
    public async Task ReportSessionCookieSignsInTheSessionsUser()
    {
        using var scope = app.Services.CreateScope();
        // Claims for user 7 with account rep, which the sign-in below must give back.
        var claims = UserClaims.Identity(7, 1, "rep", "报表用户", AccountTypeEnum.NormalUser, 3, "org", "x").Claims;
        var sessionId = scope.ServiceProvider.GetRequiredService<ReportSessionService>().CreateSession(claims);

        // One scope a sign-in: the scheme's handler keeps its result for the scope.
        async Task<AuthenticateResult> SignIn(string cookie)
        {
            using var request = app.Services.CreateScope();
            var context = new DefaultHttpContext { RequestServices = request.ServiceProvider };
            // With no cookie the header is left out, which the scheme answers with no result
            // rather than a failure.
            if (cookie != null) context.Request.Headers.Cookie = "report_session_id=" + cookie;
            return await context.AuthenticateAsync(ReportSessionAuthDefaults.AuthenticationScheme);
        }
        var ok = await SignIn(sessionId);
        Assert.True(ok.Succeeded);
        Assert.Equal(("7", "rep"), (ok.Principal.FindFirst(ClaimConst.UserId).Value, ok.Principal.FindFirst(ClaimConst.Account).Value));
        // An unknown session id fails with the expired-session message.
        Assert.Equal("报表会话已失效", (await SignIn("nope")).Failure.Message);
        Assert.True((await SignIn(null)).None);
        // A session cannot be made from an empty claim list.
        Assert.Throws<AppFriendlyException>(() => scope.ServiceProvider.GetRequiredService<ReportSessionService>().CreateSession([]));
    }

    [Fact]
    public async Task LocalBillSettingsAreSavedPerKeyAndFallBackToTheModel()
    {
        var page = await app.PostAsync("pdaLocalBillConfig/page", new { page = 1, pageSize = 10, key = "_StkOutStock" });
        Assert.Equal("_出库单", (string)page.Result["items"].AsArray().First(r => (string)r["key"] == "_StkOutStock")["name"]);
        var config = (await app.PostAsync("pdaLocalBillConfig/getLocalBillModel?key=_StkOutStock")).Result;
        // The model's default has auto-audit off.
        Assert.False((bool)config["billParams"]["isAutoAudit"]);

        config["billParams"]["isAutoAudit"] = true;
        var save = await app.PostAsync("pdaLocalBillConfig/saveLocalBillModel", config);
        Assert.True(save.Ok, save.ToString());
        // The saved setting for this key is read instead of the model default.
        Assert.True((bool)(await app.PostAsync("pdaLocalBillConfig/getLocalBillModel?key=_StkOutStock")).Result["billParams"]["isAutoAudit"]);
        Assert.True((await app.PostAsync("pdaLocalBillConfig/delLocalBillModel?key=_StkOutStock")).Ok);
        // Once the saved setting is deleted, the read falls back to the model's default.
        Assert.False((bool)(await app.PostAsync("pdaLocalBillConfig/getLocalBillModel?key=_StkOutStock")).Result["billParams"]["isAutoAudit"]);
        // An unknown key is refused with a message naming it.
        Assert.Contains("不存在Key[Nope]", (await app.PostAsync("pdaLocalBillConfig/getLocalBillModel?key=Nope")).Message);
    }

    [Fact]
    public async Task SaveBillParamLogsArePagedReadAndCleared()
    {
        // Fixed ids let the get route below fetch a known row.
        Db.Insertable(new List<PdaSaveBillParamLog>
        {
            new() { Id = 8101, TranId = 1, SourceKey = "PUR_PurchaseOrder", TargetKey = "STK_InStock", Param = "{\"a\":1}", IsSuccess = true, CreateTime = DateTime.Now },
            new() { Id = 8102, TranId = 2, SourceKey = "SAL_OUTSTOCK", TargetKey = "SAL_RETURNSTOCK", Param = "{\"b\":2}", CreateTime = DateTime.Now },
        }).ExecuteCommand();
        var page = await app.PostAsync("pdaSaveBillParamLog/customQueryPage", new
        {
            page = 1, pageSize = 10, conditions = new[] { new { fieldName = "TargetKey", op = "Like", value = "InStock" } },
        });
        Assert.True(page.Ok, page.ToString());
        Assert.Equal(["STK_InStock"], page.Result["items"].AsArray().Select(u => (string)u["targetKey"]));
        Assert.Equal("SAL_OUTSTOCK", (string)(await app.GetAsync("pdaSaveBillParamLog/get", new { id = 8102 })).Result["sourceKey"]);
        // Clear removes every log row, which the store count below confirms.
        Assert.True((await app.PostAsync("pdaSaveBillParamLog/clear")).Ok);
        Assert.Equal(0, Db.Queryable<PdaSaveBillParamLog>().Count());
    }

    [Fact]
    public async Task PdaUrlsComeFromTheSystemParametersSetThroughTheirRoutes()
    {
        Assert.True((await app.PostAsync("sysConfig/add", new { name = "apk", code = "lanvirex_apk_url", value = "http://127.0.0.1/pda.apk" })).Ok);
        Assert.True((await app.PostAsync("sysConfig/add", new { name = "server", code = "lanvirex_pda_server_url", value = "http://127.0.0.1:5080" })).Ok);
        // A second parameter with the same code is refused with D9000.
        Assert.Contains("D9000", (await app.PostAsync("sysConfig/add", new { name = "other", code = "lanvirex_apk_url" })).Message);
        // The code filter matches part of a code, so pda_server finds only the server parameter.
        var server = (await app.PostAsync("sysConfig/page", new { page = 1, pageSize = 10, code = "pda_server" })).Result["items"].AsArray().Single();
        server["value"] = "http://127.0.0.1:5102";
        Assert.True((await app.PostAsync("sysConfig/update", server)).Ok);
        var r = await app.GetAsync("sysInfo/getPdaUrl");
        // The apk address is as added, and the server address shows the update.
        Assert.Equal(("http://127.0.0.1/pda.apk", "http://127.0.0.1:5102"), ((string)r.Result["apkUrl"], (string)r.Result["pdaServerUrl"]));
    }
}
