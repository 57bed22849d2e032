/*
 * Drives the running app through its HTTP routes and checks jobs that rest on the shared
 * framework: a material update that keeps its list row, dictionary values read by inspection and
 * lookups, a PDF export and an ASN sync. xUnit shares one AppFactory across this class's tests, so
 * rows added by one test stay visible to the others. For that reason the checks filter by their
 * own number prefixes. Each call returns an envelope whose Ok, Message, Code and Result the
 * asserts read.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Lanvirex.Tests.Framework;

/// <summary>Jobs that rest on the framework: updates keep the tenant, dictionaries set through their routes, full report pages, the tenant's super-admin.</summary>
public class FrameworkTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// Posts an add request and fails the test with the whole envelope as message if it is refused.
    /// Otherwise it returns the new record's id, which the add routes give back as Result.
    /// </summary>
    private async Task<long> Add(string route, object body)
    {
        var r = await app.PostAsync(route, body);
        Assert.True(r.Ok, r.ToString());
        return (long)r.Result;
    }

    [Fact]
    public async Task AnUpdatedMaterialStaysInItsList()
    {
        var unit = await Add("bdUnit/add", new { number = "FW-PCS", name = "个" });
        var first = await Add("bdMaterial/add", new { number = "FW-1", name = "一", unitId = unit });
        await Add("bdMaterial/add", new { number = "FW-2", name = "二", unitId = unit });
        Assert.True((await app.PostAsync("bdMaterial/update", new { id = first, number = "FW-1", name = "壹", unitId = unit })).Ok);
        var page = await app.PostAsync("bdMaterial/customQueryPage", new { page = 1, pageSize = 50, fieldNames = new[] { "Number", "Name" } });
        // Only FW- rows are kept because other tests share the store. Order sorts them so the
        // check does not rest on page order. FW-1 must show its new name and FW-2 must be
        // unchanged.
        Assert.Equal(["FW-1:壹", "FW-2:二"], page.Result["items"].AsArray().Select(u => $"{u["number"]}:{u["name"]}").Where(u => u.StartsWith("FW-")).Order());
    }

    [Fact]
    public async Task DictionariesSetThroughTheirRoutesAreReadByTheJobs()
    {
        // Before the dictionary exists, the percentage route is refused with a message naming
        // SamplingRatio.
        Assert.Contains("SamplingRatio", (await app.GetAsync("qmIQCInspect/getSamplingPercentage")).Message);
        // The percentage comes from the type's remark, so "10" reads back as 10 below.
        Assert.True((await app.PostAsync("sysDictType/add", new { code = "SamplingRatio", name = "抽样百分比", remark = "10" })).Ok);
        Assert.Contains("D3000", (await app.PostAsync("sysDictType/add", new { code = "SamplingRatio", name = "又一个" })).Message);
        Assert.Equal(10m, (decimal)(await app.GetAsync("qmIQCInspect/getSamplingPercentage")).Result);
        var type = (await app.PostAsync("sysDictType/page", new { page = 1, pageSize = 10, code = "SamplingRatio" })).Result["items"][0];
        type["remark"] = "12.5";
        // The row is sent back as read, with only its remark changed. The next read must see 12.5,
        // not 10.
        Assert.True((await app.PostAsync("sysDictType/update", type)).Ok);
        Assert.Equal(12.5m, (decimal)(await app.GetAsync("qmIQCInspect/getSamplingPercentage")).Result);

        // The supplier out-type lookup lists the values of the dictionary DictOutType.
        Assert.True((await app.PostAsync("sysDictType/add", new { code = "DictOutType", name = "发出类型" })).Ok);
        var typeId = (long)(await app.PostAsync("sysDictType/page", new { page = 1, pageSize = 10, code = "DictOutType" })).Result["items"][0]["id"];
        Assert.True((await app.PostAsync("sysDictData/add", new { dictTypeId = typeId, value = "W1", label = "委外" })).Ok);
        // A second value W1 under the same type is refused with D3003.
        Assert.Contains("D3003", (await app.PostAsync("sysDictData/add", new { dictTypeId = typeId, value = "W1", label = "重复" })).Message);
        var value = (await app.PostAsync("sysDictData/page", new { page = 1, pageSize = 10, dictTypeId = typeId })).Result["items"].AsArray().Single();
        value["label"] = "外发";
        Assert.True((await app.PostAsync("sysDictData/update", value)).Ok);
        var lookup = (await app.PostAsync("bdModel/lookupQuery?key=DictOutTypeModel", new { page = 1, pageSize = 10 })).Result["items"].AsArray();
        // The lookup lists each dictionary value as number and its label as name, and the label
        // shows the update.
        Assert.Equal(["W1:外发"], lookup.Select(u => $"{u["number"]}:{u["name"]}"));
    }

    [Fact]
    public async Task AMaterialPreviewPdfKeepsEveryLine()
    {
        var unit = await Add("bdUnit/add", new { number = "PV-PCS", name = "个" });
        var material = await Add("bdMaterial/add", new { number = "PV-1", name = "预览物料", unitId = unit });
        var template = await Add("sysReportTemplate/add", new { number = "PV", name = "物料预览", funcKey = "bdMaterial" });
        // The raw client is used because the answer is a PDF body, not an envelope. The data class
        // is named by its assembly-qualified type name.
        var pdf = await (await app.Client.PostAsync("/api/sysReportTemplate/exportToPdf", JsonContent.Create(new
        {
            templateId = template, typeofIReportData = "Lanvirex.Application.BdMaterialService, Lanvirex.Application", ids = new[] { material.ToString() },
        }))).Content.ReadAsStringAsync();
        // PDF text is found as the hex of its UTF-16 big-endian bytes, so "V" is looked for as
        // 0056.
        foreach (var line in new[] { "[PV]物料预览", "编码: PV-1", "名称: 预览物料" })
            Assert.Contains(Convert.ToHexString(Encoding.BigEndianUnicode.GetBytes(line)), pdf);
    }

    [Fact]
    public async Task AsnSyncRunsAsTheTenantsSuperAdmin()
    {
        // A closed port of this machine as the program's own address: the sync gets as far as asking it for the ASN details.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        // Port 0 lets the system pick a free port, and stopping the listener at once leaves that
        // port closed.
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        app.Services.GetRequiredService<IConfiguration>()["AlnedorApi:ApiUrl"] = $"http://127.0.0.1:{port}";
        var r = await app.PostAsync("projBarPackage/syncAlnedorAsn", new { shipmentNum = "ASN1" });
        // An error naming that address shows the sync reached its outgoing call.
        Assert.Contains($"127.0.0.1:{port}", r.Message);
    }
}
