using Lanvirex.Core.Entity;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Xunit;

namespace Lanvirex.Tests.Part10;

/// <summary>The outbound detail report over out-stock bills, and the checks of the product material trace.</summary>
public class BasicReportTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task OutboundLinesAreSummedByDayWarehouseCustomerAndMaterial()
    {
        var db = app.Services.GetRequiredService<ISqlSugarClient>();
        var day = new DateTime(2024, 3, 5);
        db.Insertable(new BdMaterial { Id = 7001, Number = "M1", Name = "酱香500ml", StdPackingQty = 12 }).ExecuteCommand();
        db.Insertable(new List<StkOutStock>
        {
            new() { Id = 7101, BillNo = "OUT1", Date = day.AddHours(9), WarehouseId = 1, CustomerId = 9 },
            new() { Id = 7102, BillNo = "OUT2", Date = day.AddHours(15), WarehouseId = 1, CustomerId = 9 },
            new() { Id = 7103, BillNo = "OUT3", Date = day.AddDays(-3), WarehouseId = 1, CustomerId = 9 },
        }).ExecuteCommand();
        db.Insertable(new List<StkOutStockEntry>
        {
            new() { EntryId = 7201, Id = 7101, MaterialId = 7001, Qty = 24, Taste = 1 },
            new() { EntryId = 7202, Id = 7102, MaterialId = 7001, Qty = 12, Taste = 2 },
            new() { EntryId = 7203, Id = 7103, MaterialId = 7001, Qty = 5 },
        }).ExecuteCommand();

        var r = await app.PostAsync("basicReport/page", new { page = 1, pageSize = 10, billDateBegin = day, billDateEnd = day.AddDays(1) });
        Assert.True(r.Ok, r.ToString());
        Assert.Equal(1, (int)r.Result["total"]);
        var row = r.Result["items"][0];
        Assert.Equal((36m, 3m, 3m), ((decimal)row["actualPieceQuantity"], (decimal)row["actualBoxQuantity"], (decimal)row["tasteQuantity"]));
    }

    [Fact]
    public async Task ProductTraceNeedsMaterialAndBatchAndAnErpReceipt()
    {
        Assert.Contains("请输入产品物料编码", (await app.PostAsync("produceMaterial/page", new { page = 1, pageSize = 10, batchNo = "B1" })).Message);
        Assert.Contains("请输入产品物料批号", (await app.PostAsync("produceMaterial/page", new { page = 1, pageSize = 10, materialNumber = "M1" })).Message);
        Assert.Contains("ERP没有找到生产入库单", (await app.PostAsync("produceMaterial/page", new { page = 1, pageSize = 10, materialNumber = "M1", batchNo = "B1" })).Message);
    }
}
