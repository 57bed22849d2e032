using Kingdee.CDP.WebApi.SDK.Core;
using Xunit;

namespace Lanvirex.Tests.Part6;

/// <summary>The K3Cloud bill screens (api/erp/k3Cloud/...): list the ERP lines and make barcodes of the chosen ones.</summary>
public class ErpBillTests : IClassFixture<AppFactory>, IDisposable
{
    private readonly AppFactory _app;
    private readonly string _folder = Directory.CreateTempSubdirectory("k3bills-").FullName;
    private readonly string _oldFolder = K3CloudStore.DataFolder;

    public ErpBillTests(AppFactory app)
    {
        _app = app;
        const string m = """ "FMaterialId":{"FMasterId":501,"FNumber":"WL01","FName":"螺丝"},"FMaterialID":{"FMasterId":501,"FNumber":"WL01","FName":"螺丝"},"FUnitID":{"FID":1,"FNumber":"Pcs"},"FUnitId":{"FID":1,"FNumber":"Pcs"} """;
        void Bill(string form, int id, string entity, string qty, string head = "") => File.WriteAllText(Path.Combine(_folder, form + ".json"),
            $$"""[{"FID":{{id}},"FBillNo":"B{{id}}","FDate":"2026-12-01"{{head}},"{{entity}}":[{"FEntryID":{{id + 1}},"FSeq":1,{{m}},"{{qty}}":25},{"FEntryID":{{id + 2}},"FSeq":2,{{m}},"{{qty}}":5}]}]""");
        Bill("SAL_SaleOrder", 100, "FSaleOrderEntry", "FQty", ""","FCustId":{"FNumber":"C1","FName":"客户"}""");
        Bill("SAL_DELIVERYNOTICE", 200, "FEntity", "FQty");
        Bill("SAL_RETURNNOTICE", 300, "FEntity", "FQty");
        Bill("PUR_ReceiveBill", 400, "FDetailEntity", "FActReceiveQty");
        Bill("PRD_ReturnMtrl", 500, "FEntity", "FQty");
        File.WriteAllText(Path.Combine(_folder, "BD_Empinfo.json"), """[{"FID":11,"FNumber":"E01","FName":"张三"},{"FID":12,"FNumber":"E02","FName":"李四"}]""");
        K3CloudStore.DataFolder = _folder;
    }

    public void Dispose()
    {
        K3CloudStore.DataFolder = _oldFolder;
        Directory.Delete(_folder, true);
    }

    [Theory]
    [InlineData("salSaleOrder", 100)]
    [InlineData("salDeliveryNotice", 200)]
    [InlineData("salReturnNotice", 300)]
    [InlineData("purReceiveBill", 400)]
    [InlineData("prdReturnMtrl", 500)]
    [InlineData("packageSalDeliveryNotice", 200)]
    [InlineData("packageSalDeliveryNoticeToHn", 200)]
    public async Task BillLinesAreListedAndSplitIntoBarcodes(string screen, int id)
    {
        var page = await _app.PostAsync($"erp/k3Cloud/{screen}/page", new { page = 1, pageSize = 10 });
        Assert.True(page.Ok, page.ToString());
        Assert.Equal([id + 1, id + 2], page.Result["items"].AsArray().Select(u => u["fEntryID"].GetValue<int>()));

        var lines = new[] { new { id = $"{id}", entryId = $"{id + 1}" }, new { id = $"{id}", entryId = $"{id + 2}" } };
        var barcodes = await _app.PostAsync($"erp/k3Cloud/{screen}/newBarcode", new { perQty = 10, comboIds = lines });
        Assert.True(barcodes.Ok, barcodes.ToString());
        Assert.Equal([10m, 10m, 5m, 5m], barcodes.Result.AsArray().Select(u => u["qty"].GetValue<decimal>()));
        Assert.All(barcodes.Result.AsArray(), u => Assert.Equal("WL01", (string)u["materialNumber"]));
        Assert.Contains("ComboIds", (await _app.PostAsync($"erp/k3Cloud/{screen}/newBarcode", new { perQty = 10, comboIds = Array.Empty<object>() })).Message);
    }

    [Fact]
    public async Task EmployeesAreListedFromTheErp()
    {
        var page = await _app.PostAsync("erp/k3Cloud/k3CloudBdEmpinfo/page", new { page = 1, pageSize = 10 });
        Assert.True(page.Ok, page.ToString());
        Assert.Equal(2, page.Result["items"].AsArray().Count);
    }
}
