/*
 * Checks the material photos shown by the IQC plan query and the handheld ERP stock query. The
 * photo server program, loaded through the extern alias, is started on the port of
 * PhotoServer:PortalUrl. Each instance writes ERP material and inventory files into a temporary
 * folder and switches K3CloudStore.DataFolder to it; Dispose restores the folder, deletes it and
 * stops the server. Both tests expect the front and side photos of M1 under the configured base
 * address.
 */
extern alias photo;
using System.Net;
using Kingdee.CDP.WebApi.SDK.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Qm;
using Lanvirex.Core.Enum;
using Lanvirex.Tests.Handheld;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Lanvirex.Tests.Project;

/// <summary>The material photos of the IQC plan query and the handheld ERP stock query, from the photo server's stand-in
/// (stubs/PhotoServer, its shipped data: two photos of M1) started on this machine at PhotoServer:PortalUrl / PhotoServer:PhotosUrl.</summary>
public class PhotoTests : IClassFixture<AppFactory>, IDisposable
{
    private readonly AppFactory app;
    private readonly ProjData data;
    private readonly WebApplicationFactory<photo::Program> server = new();
    private readonly string folder = Directory.CreateTempSubdirectory("k3cloud-photo-").FullName;
    /// <summary>
    /// Captured before the constructor body replaces DataFolder, so that Dispose can put it back.
    /// </summary>
    private readonly string oldFolder = K3CloudStore.DataFolder;
    private readonly long material;
    private readonly IConfiguration config;

    public PhotoTests(AppFactory app)
    {
        this.app = app;
        data = new ProjData(app);
        config = app.Services.GetRequiredService<IConfiguration>();
        // appsettings points both addresses at the one stand-in
        server.UseKestrel(o => o.Listen(IPAddress.Loopback, new Uri(config["PhotoServer:PortalUrl"]!).Port));
        server.StartServer();
        // The store is shared across tests, so an existing M1 is reused and one is added only when
        // none is found.
        material = data.Db.Queryable<BdMaterial>().First(u => u.Number == "M1")?.Id ?? data.Add(new BdMaterial { Number = "M1", Name = "面板" });
        // FMATERIALID 501 must equal FMasterId in the inventory file so the ERP stock row belongs
        // to M1.
        File.WriteAllText(Path.Combine(folder, "BD_MATERIAL.json"), """[{"FMATERIALID":501,"FNumber":"M1","FName":"面板"}]""");
        File.WriteAllText(Path.Combine(folder, "STK_Inventory.json"), """
            [{"FID":"I1","FMaterialId":{"FMasterId":501,"FNumber":"M1","FName":"面板"},"FStockId":{"FID":700,"FNumber":"CK01","FName":"原料仓"},"FBaseQty":30,"FStockOrgId":{"FNumber":"100"}}]
            """);
        K3CloudStore.DataFolder = folder;
    }

    public void Dispose()
    {
        K3CloudStore.DataFolder = oldFolder;
        Directory.Delete(folder, true);
        server.Dispose();
    }

    /// <summary>
    /// Builds the expected URLs from a configured base address: base/su/img/M1/front.png, then
    /// side.png.
    /// </summary>
    private string[] Photos(string setting) => [.. new[] { "front", "side" }.Select(f => $"{config[setting]}/su/img/M1/{f}.png")];

    [Fact]
    public async Task IqcPlanOfAMaterialShowsThePhotosOfThatMaterial()
    {
        // A fresh category id means that only this test's plan matches the query.
        var category = ProjData.NewId();
        data.Add(new QmInspectPlan { InspectMaterialCategoryId = category, MaterialId = material, Status = QmInspectPlanStatus.Enable });
        var r = await app.GetAsync("qmIQCInspect/inspectPlanEntryQuery", new { materialId = material, inspectMaterialCategoryId = category, isTaskList = true, supplierId = 0 });
        Assert.True(r.Ok, r.ToString());
        Assert.Equal(Photos("PhotoServer:PortalUrl"), r.Result["urls"].AsArray().Select(u => (string)u));
    }

    [Fact]
    public async Task HandheldStockSearchShowsErpAndLocalStockAndThePhotos()
    {
        data.Add(new StkInventory { MaterialId = material, BatchNo = "L1", Qty = 12 });
        var pda = new PdaModelClient(app, "ProjPdaCloudInventoryQueryModel");
        await pda.Open();
        // The material is chosen first; the search then runs with empty text and uses that choice.
        Assert.True((await pda.Select("sources.Material", "M1")).Ok);
        var found = await pda.Select("sourceSearch", "");
        Assert.True(found.Ok, found.ToString());
        // The ERP row comes from the inventory file: warehouse name and a base quantity of 30.
        Assert.Equal(("原料仓", 30m), ((string)found.Result["sources"][0]["fStockIdName"], (decimal)found.Result["sources"][0]["fBaseQty"]));
        // The local row is the StkInventory added above, with 12.
        Assert.Equal(("M1", 12m), ((string)found.Result["locals"][0]["materialNumber"], (decimal)found.Result["locals"][0]["qty"]));
        // The handheld list uses PhotosUrl, while the IQC plan uses PortalUrl.
        Assert.Equal(Photos("PhotoServer:PhotosUrl"), found.Result["srcList"].AsArray().Select(u => (string)u));
    }
}
