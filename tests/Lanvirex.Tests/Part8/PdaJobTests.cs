using Kingdee.CDP.WebApi.SDK.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lanvirex.Tests.Part8;

/// <summary>More handheld jobs: the production report from a production order, lookups.</summary>
public class PdaJobTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task MoBarcodesBecomeAProductionReportInTheErp()
    {
        var d = new PdaData(app);
        var tranId = await PdaData.Open(app, PdaData.MoReport);
        var found = await app.GetAsync("pda/lookupQuery", new { tranId, lookupKey = "SourceInfo", lookupValue = "MO" });
        Assert.Equal("MO001", (string)found.Result[0]["title"]);
        await PdaData.Select(app, PdaData.MoReport, tranId, "SourceInfo", "4001", "SourceInfo");
        await PdaData.Scan(app, tranId, d.Barcode("5001", 40, "4001"));
        var show = await PdaData.Scan(app, tranId, d.Barcode("5002", 15, "4001"));
        Assert.Equal(new Dictionary<string, decimal> { ["[WL001]螺丝"] = 40, ["[WL002]螺母"] = 15 }, PdaData.Details(show));
        Assert.Contains("Pda1014", (await PdaData.Scan(app, tranId, d.Barcode("5001", 31, "4001"))).Message);

        var submit = await app.PostAsync("pda/submit", new { tranId, key = PdaData.MoReport });
        Assert.True(submit.Ok, submit.ToString());
        var bill = K3CloudStore.Shared.View("PRD_MORPT", new JObject { ["Number"] = (string)submit.Result["billNo"] })["Result"]["Result"];
        // Quantities go to FFinishQty where the order line is checked (FCheckProduct), else to FQuaQty; each line links its source line.
        Assert.Equal([("WL001", 40m, null, "4101"), ("WL002", null, 15m, "4102")], bill["FENTITY"].Select(e =>
            ((string)e["FMaterialId"]["FNumber"], (decimal?)e["FQuaQty"], (decimal?)e["FFinishQty"], (string)e["FENTITY_Link"][0]["FENTITY_Link_FSId"])));
        Assert.Equal("C", (string)bill["FDocumentStatus"]);
    }
}
