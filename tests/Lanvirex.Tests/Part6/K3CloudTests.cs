using Admin.NET.Core;
using Kingdee.CDP.WebApi.SDK.Core;
using Lanvirex.Application;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.Dto;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Core.Entity;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Xunit;

namespace Lanvirex.Tests.Part6;

/// <summary>The K3Cloud client as the program builds it (K3CloudInterface), on the in-memory ERP preloaded from a folder of its own.</summary>
public class K3CloudTests : IClassFixture<AppFactory>, IDisposable
{
    private readonly AppFactory _app;
    private readonly string _folder = Directory.CreateTempSubdirectory("k3cloud-").FullName;
    private readonly string _oldFolder = K3CloudStore.DataFolder;

    public K3CloudTests(AppFactory app)
    {
        _app = app;
        File.WriteAllText(Path.Combine(_folder, "BD_UNIT.json"), """
            {"PkFieldName":"FUNITID","Rows":[{"FUNITID":1,"FNumber":"Pcs","FPrecision":0,"FRoundType":"1","FUnitGroupId":1,"FConvertNumerator":1,"FConvertDenominator":1},
              {"FUNITID":2,"FNumber":"Box","FPrecision":2,"FRoundType":"1","FUnitGroupId":1,"FConvertNumerator":12,"FConvertDenominator":1}]}
            """);
        File.WriteAllText(Path.Combine(_folder, "BD_UNITCONVERTRATE.json"), """[{"FMaterialId":502,"FCurrentUnitId":2,"FDestUnitId":1,"FConvertNumerator":10,"FConvertDenominator":1}]""");
        File.WriteAllText(Path.Combine(_folder, "PUR_PurchaseOrder.json"), """
            [{"FID":600,"FBillNo":"PO1","FPOOrderEntry":[
              {"FEntryID":601,"FMaterialId":{"FID":501},"FBaseUnitId":{"FID":1},"FStockUnitID":{"FID":1},"FStockBaseQty":100,"FSTOCKJOINBASEQTY":40},
              {"FEntryID":602,"FMaterialId":{"FID":502},"FBaseUnitId":{"FID":1},"FStockUnitID":{"FID":2},"FStockBaseQty":120,"FSTOCKJOINBASEQTY":20}]},
             {"FID":610,"FBillNo":"PO2","FPOOrderEntry":[{"FEntryID":611,"FMaterialId":{"FID":501,"FMasterId":501,"FNumber":"WL01"},"FQty":30,"FUnitId":{"FID":1,"FNumber":"Pcs"}}]}]
            """);
        File.WriteAllText(Path.Combine(_folder, "BD_FLEXVALUES.json"), """[{"FFlexNumber":"FF1"},{"FFlexNumber":"FF2"}]""");
        File.WriteAllText(Path.Combine(_folder, "BD_FLEXVALUESDETAIL.json"), """[{"FID":801,"FF1":{"FNumber":"A","FName":"A区"},"FF2":{"FNumber":"01","FName":"01架"}}]""");
        File.WriteAllText(Path.Combine(_folder, "STK_Inventory.json"), """
            [{"FID":"I1","FMaterialId":{"FID":501},"FStockId":{"FID":700},"FStockLocId":801,"FBaseQty":30,"FBaseUnitId":{"FID":1},"FStockUnitId":{"FID":2}}]
            """);
        K3CloudStore.DataFolder = _folder;
    }

    public void Dispose()
    {
        K3CloudStore.DataFolder = _oldFolder;
        Directory.Delete(_folder, true);
    }

    private (K3CloudClient Client, ISqlSugarClient Db) NewClient(IServiceScope scope)
    {
        var db = scope.ServiceProvider.GetRequiredService<ISqlSugarClient>();
        var user = db.Queryable<SysUser>().First();
        return (scope.ServiceProvider.GetRequiredService<K3CloudInterface>().GetK3CloudClient(user), db);
    }

    [Fact]
    public async Task PurchaseOrderBarcodesCountAsMadeAndCannotExceedTheLine()
    {
        var rule = await _app.PostAsync("sysCodeRule/add", new { number = "PO_BAR", name = "PO_BAR", entries = new[] { new { elementType = 0, elementValue = "PO", length = 2, seq = 1 }, new { elementType = 3, elementValue = "", length = 4, seq = 2 } } });
        Assert.True(rule.Ok, rule.ToString());
        using var scope = _app.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<ISqlSugarClient>();
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = db.Queryable<SysUser>().First().ToHttpContext();
        var service = scope.ServiceProvider.GetRequiredService<K3CloudPurPurchaseOrderService>();
        var selected = new ErpNewBarcodeInput { PerQty = 12, ComboIds = [new ErpComboId { Id = "610", EntryId = "611" }] };

        var barcodes = await service.NewBarcodeAsync(selected);
        Assert.Equal([12m, 12m, 6m], barcodes.Select(u => u.Qty));
        barcodes.ForEach(u => u.Barcode = $"codeRuleId_{rule.Result}");
        await service.BuildAsync(new BarBarcodeBuildInput { Barcodes = barcodes });
        Assert.Equal(["PO0001", "PO0002", "PO0003"], db.Queryable<BarBarcode>().Where(u => u.SourceBillEntryId == "611").OrderBy(u => u.Barcode).Select(u => u.Barcode).ToList());

        var line = (await service.PageAsync(new K3CloudPurPurchaseOrderInput { Page = 1, PageSize = 10 })).Items.Single(u => u["FEntryID"].ToString() == "611");
        Assert.Equal(30m, Convert.ToDecimal(line["MadeQty"]));
        Assert.Empty(await service.NewBarcodeAsync(selected));
        barcodes.ForEach(u => { u.Id = 0; u.Barcode = $"codeRuleId_{rule.Result}"; });
        Assert.Contains("大于源单数量", (await Assert.ThrowsAnyAsync<Exception>(() => service.BuildAsync(new BarBarcodeBuildInput { Barcodes = barcodes }))).Message);
    }

    [Fact]
    public async Task SourceQueryGivesRemainingQtyInTheBillUnit()
    {
        using var scope = _app.Services.CreateScope();
        var (client, _) = NewClient(scope);
        var rows = await client.QueryBillData(new QuerySourceBillParam
        {
            FormId = "PUR_PurchaseOrder", TargetFormId = "STK_InStock", RuleId = "PUR_PurchaseOrder-STK_InStock",
            FieldKeys = ["FPOOrderEntry_FEntryID AS EntryId", "_Qty_ AS Qty"],
        });
        // 100-40 pieces stay pieces; 120-20 pieces are 10 boxes by the material's own rate (10), not the unit group's (12)
        Assert.Equal([(601L, 60m), (602L, 10m), (611L, 0m)], rows.Select(u => (Convert.ToInt64(u["EntryId"]), (decimal)u["Qty"])));
        Assert.All(rows, u => Assert.Equal(2, u.Count));
    }

    [Fact]
    public async Task InventoryQueryNamesTheStockLocAndConvertsQty()
    {
        using var scope = _app.Services.CreateScope();
        var (client, _) = NewClient(scope);
        var row = Assert.Single(await client.QueryBillData(new QueryBillParam
        {
            FormId = "STK_Inventory",
            FieldKeys = ["FStockLocId.FNumber AS LocNumber", "FStockLocId.FName AS LocName", "FMaterialId", "FBaseQty", "FBaseUnitId", "FStockUnitId", "FQty"],
        }));
        Assert.Equal(("A.01", "A区.01架", 2.5m), ((string)row["LocNumber"], (string)row["LocName"], (decimal)row["FQty"]));
        Assert.Throws<K3CloudClientException>(() => client.DoUnitConvert(501, 1, 99, 1));
    }

    [Fact]
    public async Task ErpSettingIsSeededAndItsCheckStopsTheClient()
    {
        var setting = await _app.GetAsync("erpSetting/get", new { tenantId = 1300000000001 });
        Assert.True(setting.Ok, setting.ToString());
        Assert.Equal("http://localhost/k3cloud/", (string)setting.Result["serverUrl"]);

        var blank = setting.Result.DeepClone();
        blank["serverUrl"] = "";
        Assert.True((await _app.PostAsync("erpSetting/update", blank)).Ok);
        try
        {
            using var scope = _app.Services.CreateScope();
            var ex = Assert.ThrowsAny<Exception>(() => NewClient(scope));
            Assert.Contains("服务器地址不能为空", ex.Message);
        }
        finally
        {
            Assert.True((await _app.PostAsync("erpSetting/update", setting.Result)).Ok);
        }
    }
}
