/*
 * Checks what start-up leaves in place and the system services for report templates, barcode
 * models and third-party access, all through the routes of the shared AppFactory. The start test
 * compares the seeded barcode models with the preset list and checks that the handheld registries
 * are filled. The other tests pair each success with the refusal code that bad input gets: a
 * duplicate key, content that is not JSON, or an unknown id. Where no route shows an effect, they
 * read the store directly.
 */
using Lanvirex.Core.Entity;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Pda.Proxy;
using Xunit;

namespace Lanvirex.Tests.Framework;

/// <summary>The start: seed data, PDA registries, and the system services.</summary>
public class StartTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task StartSeedsTheStoreFillsThePdaRegistriesAndAnswers()
    {
        var r = await app.GetAsync("sysInfo/getPdaUrl");
        Assert.True(r.Ok, r.ToString());
        // An answered route shows the host started, and the database file must exist by then.
        Assert.True(File.Exists(app.DbFile));
        // Every preset barcode model is written at start (CustomSeedDataSetup.AddPresetsModelBar).
        var presets = (await app.GetAsync("sysModelBar/getPresetsList")).Result.AsArray().Count;
        // Total counts every row even with a page size of one, so it equals the preset count when
        // each preset was seeded.
        Assert.Equal(presets, (int)(await app.PostAsync("sysModelBar/page", new { page = 1, pageSize = 1 })).Result["total"]);
        // A preset that start-up already wrote is refused as a duplicate key.
        Assert.Contains("SysModelBar1001", (await app.PostAsync("sysModelBar/addByPresets", new { modelKey = "BarBarcodeQuery" })).Message);
        Assert.NotEmpty(PdaProxy.BillModels);
        Assert.NotEmpty(PdaProxy.BasicModels);
    }

    [Fact]
    public async Task ReportTemplatePrintsTheRecordsOfADataClass()
    {
        var id = (long)(await app.PostAsync("sysReportTemplate/add", new { number = "T1", name = "模板", funcKey = "sysReportTemplate" })).Result;
        Assert.True((await app.PostAsync("sysReportTemplate/rename", new { id, name = "New" })).Ok);
        // The report JSON defines variable V1 with value hello, which the PDF below prints as "V1:
        // hello".
        Assert.True((await app.PostAsync("sysReportTemplate/updateReportJson", new { id, json = """{"Dictionary":{"Variables":[{"Name":"V1","Value":"hello"}]}}""" })).Ok);
        // Id 5 names no template, so the rename fails with Base1000.
        Assert.Contains("Base1000", (await app.PostAsync("sysReportTemplate/rename", new { id = 5, name = "x" })).Message);
        var pdf = await app.Client.PostAsync("/api/sysReportTemplate/exportToPdf", System.Net.Http.Json.JsonContent.Create(new
        {
            templateId = id, typeofIReportData = "Lanvirex.Application.SysReportTemplateService, Lanvirex.Application", ids = new[] { id.ToString() },
        }));
        var text = await pdf.Content.ReadAsStringAsync();
        // A PDF body begins with %PDF, and its lines are then looked up as hex of UTF-16
        // big-endian bytes.
        Assert.StartsWith("%PDF", text);
        foreach (var line in new[] { "[T1]New", "V1: hello" }) Assert.Contains(Convert.ToHexString(System.Text.Encoding.BigEndianUnicode.GetBytes(line)), text);
        // An unknown data class gives SysReportTemplate1003 and an unknown template gives
        // SysReportTemplate1001.
        Assert.Contains("SysReportTemplate1003", (await app.PostAsync("sysReportTemplate/exportToPdf", new { templateId = id, typeofIReportData = "No.Such", ids = new[] { "1" } })).Message);
        Assert.Contains("SysReportTemplate1001", (await app.PostAsync("sysReportTemplate/exportToPdf", new { templateId = 5, typeofIReportData = "x", ids = new[] { "1" } })).Message);

        var cacheId = (string)(await app.PostAsync("sysReportTemplate/exchangeToCacheId", new { ids = new[] { "7", "8" } })).Result;
        // The ids stored under the cache id come back in the same order.
        Assert.Equal(["7", "8"], (await app.PostAsync($"sysReportTemplate/exchangeFromCacheId?cacheId={cacheId}")).Result.AsArray().Select(u => (string)u));
    }

    [Fact]
    public async Task ModelBarsRefuseBadContentAndUnknownPresets()
    {
        // Model content must parse as JSON, so "{oops" is refused with SysModelBar1002.
        Assert.Contains("SysModelBar1002", (await app.PostAsync("sysModelBar/add", new { modelKey = "M1", modelName = "m", modelContent = "{oops" })).Message);
        Assert.Contains("SysModelBar1003", (await app.PostAsync("sysModelBar/addByPresets", new { modelKey = "NoSuchPreset" })).Message);
        var id = (long)(await app.PostAsync("sysModelBar/add", new { modelKey = "M1", modelName = "m", modelContent = "{\"ModelParams\":{}}" })).Result;
        // A second M1 is refused as a duplicate key.
        Assert.Contains("SysModelBar1001", (await app.PostAsync("sysModelBar/add", new { modelKey = "M1", modelName = "m", modelContent = "{}" })).Message);

        Assert.True((await app.PostAsync("sysModelBar/update", new { id, modelKey = "M2", modelName = "m2", modelContent = "{\"ModelParams\":{}}" })).Ok);
        // A failing update is one unit of work: the history row written before the failure goes too.
        Assert.Equal(500, (await app.PostAsync("sysModelBar/update", new { id, modelKey = "M3", modelName = "m3", modelContent = "{oops" })).Code);
        var db = app.Services.GetRequiredService<SqlSugar.ISqlSugarClient>();
        // History is read from the store, since no route here lists it.
        Assert.Equal(["M1"], db.Queryable<SysModelBarHistory>().Select(u => u.ModelKey).ToList());
        Assert.True((await app.PostAsync("sysModelBar/copy", new { id })).Ok);
        // A copy takes the key plus " - 副本", so a second copy of the same model finds that name
        // taken.
        Assert.Contains("M2 - 副本 已存在", (await app.PostAsync("sysModelBar/copy", new { id })).Message);
        Assert.Equal(["M2", "M2 - 副本"], (await app.PostAsync("sysModelBar/page", new { page = 1, pageSize = 10, modelKey = "M2" })).Result["items"].AsArray().Select(u => (string)u["modelKey"]).Order());
        // Delete answers with one message per id.
        Assert.Equal("ModelKey: M2 删除成功", (string)(await app.PostAsync("sysModelBar/delete", new { ids = new[] { id } })).Result[0]["message"]);
    }

    [Fact]
    public async Task AModelBarKeepsItsOwnKeyButTakesNoOtherModelsKey()
    {
        const string content = "{\"ModelParams\":{}}";
        var id = (long)(await app.PostAsync("sysModelBar/add", new { modelKey = "MK1", modelName = "m", modelContent = content })).Result;
        Assert.True((await app.PostAsync("sysModelBar/add", new { modelKey = "MK2", modelName = "m", modelContent = content })).Ok);
        // Taking another model's key is refused, while the next update keeps its own key MK1 and
        // passes.
        Assert.Contains("SysModelBar1001", (await app.PostAsync("sysModelBar/update", new { id, modelKey = "MK2", modelName = "m", modelContent = content })).Message);
        Assert.True((await app.PostAsync("sysModelBar/update", new { id, modelKey = "MK1", modelName = "m1", modelContent = content })).Ok);
    }

    [Fact]
    public async Task ThirdAccessRefusesRepeatedAccountsAndSignsLoginData()
    {
        var entries = new[] { new { thirdUserAccount = "u1", bindUserId = 1 }, new { thirdUserAccount = "u1", bindUserId = 2 } };
        // Two entries with the same third-party account are refused with SysThirdAccess1001.
        Assert.Contains("SysThirdAccess1001", (await app.PostAsync("sysThirdAccess/add", new { appKey = "k1", appSecret = "s", entries })).Message);
        var id = (long)(await app.PostAsync("sysThirdAccess/add", new { appKey = "k1", appSecret = "s", entries = entries.Take(1) })).Result;
        // k1 is now taken, so this add is refused with SysThirdAccess1000.
        Assert.Contains("SysThirdAccess1000", (await app.PostAsync("sysThirdAccess/add", new { appKey = "k1", appSecret = "t" })).Message);
        var hex = (string)(await app.GetAsync("sysThirdAccess/getThirdLoginData", new { id, thirdUserAccount = "u1" })).Result;
        // The login data comes back as hex of JSON bytes. Both casings of each property are read
        // because the test does not fix the serializer's naming.
        var data = System.Text.Json.Nodes.JsonNode.Parse(Convert.FromHexString(hex));
        Assert.Equal("k1", (string)data["AppKey"] ?? (string)data["appKey"]);
        Assert.False(string.IsNullOrEmpty((string)data["Sign"] ?? (string)data["sign"]));
    }
}
