/*
 * Exercises this program's alnedorApi routes against the customer label and ASN server program.
 * That program is loaded through the extern alias and hosted on the loopback port taken from
 * AlnedorApi:Url. A package ASN push travels from projBarPackage back into this program's own
 * alnedorApi over HTTP. For that reason, the first construction switches the shared AppFactory to
 * Kestrel on a free port, and AlnedorApi:ApiUrl is aimed at that port. The second test puts an
 * HQ-rule material into a temporary ERP data folder and scans a label on the handheld packing
 * model.
 */
extern alias alnedor;
using System.Net;
using Kingdee.CDP.WebApi.SDK.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Tests.Handheld;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Lanvirex.Tests.Project;

/// <summary>The customer's label/ASN server calls, against its stand-in (stubs/AlnedorApi) started on this machine at AlnedorApi:Url.</summary>
public class AlnedorTests : IClassFixture<AppFactory>, IDisposable
{
    private readonly AppFactory app;
    /// <summary>
    /// A new server is made for each test instance and disposed after that test, so every test
    /// starts its own copy on the same port.
    /// </summary>
    private readonly WebApplicationFactory<alnedor::Program> server = new();

    public AlnedorTests(AppFactory app)
    {
        this.app = app;
        // the package ASN push reaches the customer server through this program's own api/alnedorApi (AlnedorApi:ApiUrl):
        // this class's host listens on a port of this machine (the fixture is started by the first test)
        if (!started)
        {
            // Kestrel must be chosen before StartServer, because the host's settings are fixed
            // once it runs.
            app.UseKestrel(o => o.Listen(IPAddress.Loopback, Port));
            app.StartServer();
            // xUnit builds this class anew for every test while the fixture is shared, so this
            // flag stops a second start of the same host.
            started = true;
        }
        var config = app.Services.GetRequiredService<IConfiguration>();
        config["AlnedorApi:ApiUrl"] = $"http://127.0.0.1:{Port}";
        // The customer server listens on the port of AlnedorApi:Url, which is the address this
        // program sends its calls to.
        server.UseKestrel(o => o.Listen(IPAddress.Loopback, new Uri(config["AlnedorApi:Url"]!).Port));
        server.StartServer();
    }

    /// <summary>
    /// Port is static, so every instance writes the same port into ApiUrl as the one the fixture
    /// first listened on.
    /// </summary>
    private static readonly int Port = AppFactory.FreePort();
    private static bool started;

    public void Dispose() => server.Dispose();

    [Fact]
    public async Task AsnDetailsBarcodePushAndUidsGoThroughTheCustomerServer()
    {
        var asn = await app.PostAsync("alnedorApi/getAsnDetail", new { shipmentNum = "ASN202612100001" });
        // Looked up by number, the ASN is expected to have two shipment lines.
        Assert.Equal(2, asn.Result["result"]["shipmenT_LIST"][0]["shipmenT_LINE"].AsArray().Count);
        var byDate = await app.PostAsync("alnedorApi/getAsnDetail", new { dateBegin = "2026-12-11", dateEnd = "2026-12-12" });
        Assert.Equal("ASN202612110001", (string)byDate.Result["result"]["shipmenT_LIST"].AsArray().Single()["shipmenT_HEADER"]["shipmenT_NUM"]);

        // Requests two outer-carton UIDs; the check requires that the two differ.
        var uids = (await app.PostAsync("alnedorApi/queryHqUid", new { barcodeType = "外箱", barcodeNumber = 2 })).Result["result"]["hquidlist"].AsArray();
        Assert.Equal(2, uids.Select(u => (string)u["hquid"]).Distinct().Count());

        object Carton(string no) => new { cartonNo = no, qty = 50, itemNumber = "CM-001", dateCode = "2026-12-01" };
        var push = await app.PostAsync("alnedorApi/barcodePush", new { shipmentNum = "ASN202612100001", cartonList = new[] { Carton("HQ1") }, snList = new[] { new { cartonNo = "HQ1", snNo = "SN1", qty = 1, itemNumber = "CM-001", dateCode = "2026-12-01" } } });
        Assert.Equal("Y", (string)push.Result["result"]["RESULT"]);
        // The customer server's error comes back as the message, prefixed by this program.
        Assert.Equal("接口抛错: ASN[NOPE]不存在", (await app.PostAsync("alnedorApi/barcodePush", new { shipmentNum = "NOPE", cartonList = new object[0], snList = new object[0] })).Message);
        Assert.True((await app.PostAsync("alnedorApi/unBarcodePush", new { shipmentNum = "ASN202612100001" })).Ok);
        // A second unpush finds nothing pushed, which shows that the first unpush cleared the
        // pushed barcodes.
        Assert.Equal("接口抛错: ASN[ASN202612100001]没有已推送的条码", (await app.PostAsync("alnedorApi/unBarcodePush", new { shipmentNum = "ASN202612100001" })).Message);

        // a sold package pushes all the cartons and barcodes of its ASN, and unbinds them again
        var data = new ProjData(app);
        var packages = new[] { "CTN-1", "CTN-2" }.Select(c => data.Add(new BarPackage { PackageBarcode = c, Asn = "ASN202612100001", Qty = 1 })).ToArray();
        // Appending packages[0] gives three barcodes, HB0 to HB2: two in CTN-1 and one in CTN-2.
        // That is why the push reports 2 cartons and 3 barcodes.
        data.AddRange(packages.Append(packages[0]).Select((p, i) => new BarBarcode { Id = ProjData.NewId(), Barcode = "HB" + i, ParentPackageId = p, FMapNumber = "CM-001", Qty = 0.05m, ProduceDate = new DateTime(2026, 12, 1) }).ToArray());
        // The push names only CTN-1, yet it sends every carton of that package's ASN.
        var r = await app.PostAsync("/api/projBarPackage/barcodePush?packageBarcode=CTN-1");
        Assert.Equal("ASN[ASN202612100001]推送成功: 箱2个, 条码3个", (string)r.Result["MESSAGE"]);
        Assert.All(data.Db.Queryable<BarPackage>().Where(u => u.Asn == "ASN202612100001").ToList(), u => Assert.Equal(SyncAlnedorType.ASNPush, u.IsSendAsn));
        // The unpush names only CTN-2, yet it sets both packages of the ASN to Cancel.
        Assert.True((await app.PostAsync("/api/projBarPackage/unBarcodePush?packageBarcode=CTN-2")).Ok);
        Assert.All(data.Db.Queryable<BarPackage>().Where(u => u.Asn == "ASN202612100001").ToList(), u => Assert.Equal(SyncAlnedorType.Cancel, u.IsSendAsn));
    }

    [Fact]
    public async Task AnHqRuleBoxTakesANewHqUidForItsNumber()
    {
        var pda = new PdaModelClient(app, "PackageAlnedor");
        // The template's function key ends in the same rule text that the material row below
        // carries in its text fields.
        pda.Insert(new SysReportTemplate { Number = "HQ1", Name = "HQ一码到底", FuncKey = "/proj/ProjAlnedorBarPackage/一码到底/一码到底" });
        var folder = Directory.CreateTempSubdirectory("lanvirex-k3-").FullName;
        File.WriteAllText(Path.Combine(folder, "BD_MATERIAL.json"), """
            {"PkFieldName":"FMATERIALID","Rows":[{"FMATERIALID":9002,"FNumber":"P002","F_asdf_Integer1":1000,"F_asdf_Text_dvn":"HN_HQ一码到底_外","F_asdf_Text_w5c":"HQ一码到底","F_asdf_Combo_apv":"0","F_asdf_Combo_qtr1":"0","F_asdf_Combo_qtr2":"0"}]}
            """);
        K3CloudStore.DataFolder = folder;
        var label = pda.Insert(new BarBarcode { Barcode = PdaModelClient.Code("L"), MaterialNumber = "P002", Qty = 1, Status = BarcodeStatus.Init });
        await pda.Open();
        // The scan packs the label, and the label's ParentPackageId then names the box that was
        // created for it.
        var full = await pda.Scan(label.Barcode);
        Assert.True(full.Ok, full.ToString());
        var boxId = pda.Db.Queryable<BarBarcode>().First(r => r.Id == label.Id).ParentPackageId;
        // The box number starts with HQC, taken from a new HQ UID and not from a local serial.
        Assert.StartsWith("HQC", pda.Db.Queryable<BarPackage>().First(r => r.Id == boxId).PackageBarcode);
    }
}
