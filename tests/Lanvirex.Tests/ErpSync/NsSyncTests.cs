/*
 * Runs the program against a local RESTlet server reached over a real loopback port, and checks
 * one NS pull and one NS push. NsAppFactory picks the port once and points the NS options at it.
 * Each test instance writes po.json into its own temp folder and starts an NsRestlet on that same
 * port, which serves that folder. A test first saves a pull or push setting through the API, then
 * calls externalSync and checks the rows written or the records the server kept. Dispose stops the
 * server before deleting its folder.
 */
extern alias nsrestlet;
using System.Net;
using System.Text.Json.Nodes;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Xunit;

namespace Lanvirex.Tests.ErpSync;

/// <summary>The program with its NS options pointing at the RESTlet stand-in (stubs/NSRestlet) on a port of this machine.</summary>
public class NsAppFactory : AppFactory
{
    /// <summary>
    /// Static, so the port is chosen once and the program's NS:BaseUrl and every NsRestlet instance
    /// use the same one.
    /// </summary>
    public static readonly int Port = FreePort();

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        base.ConfigureWebHost(builder);
        builder.UseSetting("NS:BaseUrl", $"http://127.0.0.1:{Port}/");
        // Each credential option is set to its own key name, so NS:Realm is "Realm" and
        // NS:TokenSecret is "TokenSecret", and none of the five is empty.
        foreach (var key in new[] { "Realm", "ConsumerKey", "ConsumerSecret", "TokenId", "TokenSecret" }) builder.UseSetting("NS:" + key, key);
    }
}

/// <summary>NS pulls through ExternalSyncService against the RESTlet stand-in, which serves the records of its data folder.</summary>
public class NsSyncTests : IClassFixture<NsAppFactory>, IDisposable
{
    private readonly NsAppFactory app;
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so every test writes into a folder
    /// of its own.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("lanvirex-ns-").FullName;
    private readonly NsRestlet server;

    /// <summary>The RESTlet stand-in on NsAppFactory.Port, serving the JSON files of a folder.</summary>
    private class NsRestlet(string folder) : WebApplicationFactory<nsrestlet::Program>
    {
        protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseSetting("DataFolder", folder);
    }
    private ISqlSugarClient Db => app.Services.GetRequiredService<ISqlSugarClient>();

    public NsSyncTests(NsAppFactory app)
    {
        this.app = app;
        File.WriteAllText(Path.Combine(folder, "po.json"), """
            [{"tranid": "NSPO-102", "items": [{"line": 1, "item": {"id": "88", "number": "NSM-1"}, "quantity": 5}]}]
            """);
        server = new NsRestlet(folder);
        // Calling UseKestrel before StartServer makes the factory bind a real socket on the shared
        // port instead of an in-memory server, so the program's outgoing HTTP calls can reach it.
        // xUnit runs the tests of one class one after another, so two servers never hold the port
        // at once.
        server.UseKestrel(o => o.Listen(IPAddress.Loopback, NsAppFactory.Port));
        server.StartServer();
    }

    public void Dispose()
    {
        server.Dispose();
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Builds one pull-setting entry; isEntry is true for the line fields under items, and
    /// refPullSettingNumber stays null unless a field names another pull setting, as MaterialId
    /// names GetBdMaterial.
    /// </summary>
    private static JsonObject Entry(string local, string es, bool isEntry = false, string refSetting = null) =>
        new() { ["localFieldName"] = local, ["esFieldName"] = es, ["isEntry"] = isEntry, ["refPullSettingNumber"] = refSetting };

    private static JsonObject Map(string es, string local) => new() { ["esFieldName"] = es, ["localFieldName"] = local };

    /// <summary>A purchase order of a material without a standard packing quantity becomes an in-notice line of no packages.</summary>
    [Fact]
    public async Task PurchaseOrderPullTakesAMaterialWithoutPackingQty()
    {
        Assert.True((await app.PostAsync("bdMaterial/add", new { number = "NSM-1", name = "NS 物料" })).Ok);
        var r = await app.PostAsync("esSyncPullSetting/add", new JsonObject
        {
            ["number"] = "POOrder", ["esType"] = "NS", ["esBizKey"] = "po", ["lastPullTime"] = "2022-01-01",
            ["entries"] = new JsonArray(Entry("NsBillNo", "tranid"), Entry("EsEntryId", "items.line", true),
                Entry("MaterialId", "items.item", true, "GetBdMaterial"), Entry("Qty", "items.quantity", true)),
        });
        Assert.True(r.Ok, r.ToString());

        r = await app.GetAsync("externalSync/pull", new { tenantName = "", EsType = "NS", SettingNumber = "POOrder", BillNo = "NSPO-102" });
        Assert.True(r.Ok, r.ToString());
        Assert.Contains("NSPO-102 拉取完成", r.Result.ToString());
        var line = Db.Queryable<StkInNotice>().Includes(u => u.Entries).First(u => u.NsBillNo == "NSPO-102").Entries.Single();
        // The single item of po.json gives one line: Qty 5 comes from quantity, and PackingQty is
        // 0 because NSM-1 was added without a packing quantity.
        Assert.Equal((5m, (decimal?)0m), (line.Qty, line.PackingQty));
    }

    /// <summary>A pushed receipt keeps the text of its code fields: leading zeros and long digit strings are not sent as numbers.</summary>
    [Fact]
    public async Task ReceiptPushKeepsDigitCodesAsText()
    {
        var r = await app.PostAsync("esSyncPushSetting/add", new JsonObject
        {
            ["number"] = "Receipt", ["esType"] = "NS", ["esBizKey"] = "rcpt",
            ["entries"] = new JsonArray(Map("externalid", "Bill.BillNo"), Map("trandate", "Bill.Date"), Map("memo", "Bill.Memo"),
                Map("items.line", "Entry.Seq"), Map("items.quantity", "Entry.Qty"), Map("items.lotnumber", "Entry.BatchNo")),
        });
        Assert.True(r.Ok, r.ToString());
        var id = Yitter.IdGenerator.YitIdHelper.NextId();
        Db.Insertable(new StkInStock { Id = id, BillNo = "NR" + id, BillType = "NSCGRKD", Date = DateTime.Today, Memo = "00123",
            DocumentStatus = DocumentStatus.Approved, ApproveTime = DateTime.Now }).ExecuteCommand();
        // The receipt and its line are written straight to the database as approved, with a Memo
        // of leading zeros and a 23-digit BatchNo, longer than the 19 digits a long can hold.
        Db.Insertable(new StkInStockEntry { EntryId = id + 1, Id = id, Seq = 1, Qty = 2, BatchNo = "12345678901234567890123" }).ExecuteCommand();

        r = await app.GetAsync("externalSync/push", new { tenantName = "", EsType = "NS", SettingNumber = "Receipt", BillNo = "NR" + id });
        Assert.Contains($"NR{id} 推送成功", r.Result.ToString());
        // The server lists what it kept for script rcpt, the same name as the setting's esBizKey,
        // and the record is picked by externalid, which carries BillNo.
        var kept = JsonNode.Parse(await new HttpClient().GetStringAsync($"http://127.0.0.1:{NsAppFactory.Port}/?script=rcpt"))!["data"]!.AsArray()
            .Single(u => (string)u!["externalid"] == "NR" + id)!;
        // A JsonNode string cast throws when the value is a number, so these casts prove memo and
        // lotnumber arrived as text, while the int cast needs quantity 2 as a number.
        Assert.Equal(("00123", "12345678901234567890123", 2), ((string)kept["memo"], (string)kept["items"]![0]!["lotnumber"], (int)kept["items"]![0]!["quantity"]));
    }
}
