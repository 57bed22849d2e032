using System.Net;
using System.Net.Sockets;
using System.Text;
using Kingdee.CDP.WebApi.SDK.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Project;

/// <summary>The jobs that read the ERP (the in-memory K3Cloud, preloaded from a folder of its own): customer label print, QC schemes,
/// minimum pack quantity and the laser engraver (a listener on this machine stands in for the device).</summary>
public class ErpJobTests : IClassFixture<AppFactory>, IDisposable
{
    private readonly AppFactory app;
    private readonly ProjData data;
    private readonly string folder = Directory.CreateTempSubdirectory("k3cloud-p11-").FullName;
    /// <summary>
    /// Read in the field initializer, before the constructor body replaces the static value, so
    /// Dispose can put it back.
    /// </summary>
    private readonly string oldFolder = K3CloudStore.DataFolder;

    public ErpJobTests(AppFactory app)
    {
        this.app = app;
        data = new ProjData(app);
        // Order MO1 (FID 100, entry 101) links to material 501, customer 900 and machine number
        // JT1; the tests look rows up by these ids and numbers.
        File.WriteAllText(Path.Combine(folder, "PRD_MO.json"), """
            [{"FID":100,"FBillNo":"MO1","FDate":"2026-12-01","FMaterialId":{"FID":501,"FMasterId":501,"FNumber":"M1","FName":"面板"},"F_AI_Customer":{"FID":900,"FNumber":"C1"},
              "F_SBRV_Base":{"FNumber":"JT1"},"FTreeEntity":[{"FEntryID":101,"FQty":10}]}]
            """);
        // JT1 maps to equipment EQ1, and EQ1's row carries the engraver address 127.0.0.1.
        File.WriteAllText(Path.Combine(folder, "kbb874c83239f4b93961676ed0e53906e.json"), """[{"FID":1,"FNumber":"JT1","F_asdf_Text5":"EQ1"}]""");
        File.WriteAllText(Path.Combine(folder, "ENG_Equipment.json"), """[{"FID":1,"FNumber":"EQ1","F_asdf_Text_qtr":"127.0.0.1"}]""");
        // M1's value 0.25 is what the minimum pack test reads.
        File.WriteAllText(Path.Combine(folder, "BD_MATERIAL.json"), """[{"FMATERIALID":501,"FNumber":"M1","F_asdf_Decimal3":0.25}]""");
        // Scheme QS1 for M1 has two items: F_asdf_Integer_qtr gives each item's stage (1 and 2),
        // and FTargetValQ gives its target (2 and 4).
        File.WriteAllText(Path.Combine(folder, "QM_QCScheme.json"), """
            [{"FID":1,"FNumber":"QS1","FMaterialId":{"FID":501,"FNumber":"M1","FName":"面板"},"FEntity":[
              {"FEntryID":11,"FInspectItemId":{"FID":31,"FNumber":"I1","FName":"长度","F_asdf_Integer_qtr":1},"FUpLimitQ":5,"FDownLimitQ":1,"FCompareSymbol":"3","FTargetValQ":2},
              {"FEntryID":12,"FInspectItemId":{"FID":32,"FNumber":"I2","FName":"宽度","F_asdf_Integer_qtr":2},"FUpLimitQ":9,"FDownLimitQ":3,"FCompareSymbol":"1","FTargetValQ":4}]}]
            """);
        K3CloudStore.DataFolder = folder;
    }

    public void Dispose()
    {
        // Restore first, then delete recursively, which also removes the two and press subfolders.
        K3CloudStore.DataFolder = oldFolder;
        Directory.Delete(folder, true);
    }

    [Fact]
    public async Task CustomerPrintLogsTheOrderWithTheTemplateOfItsMaterialAndCustomer()
    {
        // EsId ties the local material and customer to the ERP ids 501 and 900 on the order.
        var material = data.Add(new BdMaterial { Number = "M1", Name = "面板", EsId = "501" });
        var customer = data.Add(new BdCustomer { Number = "C1", Name = "客户一", EsId = "900" });
        // With no label compliance rule yet, the order matches no template.
        Assert.Equal("没有匹配的打印模板", (await app.PostAsync("projLabelComplianceCenter/customerPrint", new { ids = new[] { 100 } })).Message);
        var rule = data.Add(new ProjLabelCompliance { BillNo = "LC1", MaterialId = material, CustomerId = customer, TemplateId = 77 });
        Assert.Equal(0, (long)(await app.PostAsync("projLabelComplianceCenter/customerPrint", new { ids = new[] { 1 } })).Result["reportTemplate"]); // no order 1: nothing printed
        var r = await app.PostAsync("projLabelComplianceCenter/customerPrint", new { ids = new[] { 100 } });
        Assert.Equal(77, (long)r.Result["reportTemplate"]);
        var log = data.Db.Queryable<ProjPrdMoCustomerPrintLog>().Single(u => u.Id == (long)r.Result["logId"]);
        // The log keeps bill number, ERP header id, entry id and template: MO1, 100, 101, 77.
        Assert.Equal("MO1:100:101:77", $"{log.BillNo}:{log.EsBillId}:{log.EsBillEntryId}:{log.ReportTemplateId}");
        // The customer filter matches on part of the customer name.
        var page = await app.PostAsync("projLabelComplianceCenter/page", new { page = 1, pageSize = 10, customer = "客户" });
        Assert.Equal("LC1:M1:C1", $"{page.Result["items"][0]["billNo"]}:{page.Result["items"][0]["materialNumber"]}:{page.Result["items"][0]["customerNumber"]}");
        // Only one log exists: the failed call and the call for id 1 added none.
        Assert.Equal(1, (int)(await app.PostAsync("projPrdMoCustomerPrintLog/page", new { page = 1, pageSize = 10 })).Result["total"]);
        // The rule was given no barcode rule, so the nested number is null.
        Assert.Null((await app.GetAsync("projLabelComplianceCenter/get", new { id = rule })).Result["barcodeRuleOutput"]["number"]);
    }

    [Fact]
    public async Task QcSchemeListsTheErpItemsUnderOneNewNumber()
    {
        // A code rule with prefix SJ numbers the scheme, and both items share the one number
        // SJ001.
        await data.Rule("ProjQcSchemaEntryNumber", "ProjQcSchemaEntry", "SJ");
        var r = await app.PostAsync("projQcScheme/get", new { materialNumber = "M1", moBillNo = "MO1" });
        Assert.True(r.Ok, r.ToString());
        // Each line is built from number, item, stage, target and order, taken from QS1's two
        // entries.
        Assert.Equal(["SJ001:I1:1:2:MO1", "SJ001:I2:2:4:MO1"], r.Result.AsArray().Select(u => $"{u["billNo"]}:{u["inspectItemNumber"]}:{u["stage"]}:{(decimal)u["targetValQ"]:0}:{u["moBillNo"]}"));
        // A second folder with two schemes makes the lookup for M1 fail; Dispose still restores
        // the original folder.
        var two = Directory.CreateDirectory(Path.Combine(folder, "two")).FullName;
        File.WriteAllText(Path.Combine(two, "QM_QCScheme.json"), """[{"FID":1,"FNumber":"QS1"},{"FID":2,"FNumber":"QS2"}]""");
        K3CloudStore.DataFolder = two;
        Assert.Equal("同一物料不能有多个质检方案", (await app.PostAsync("projQcScheme/get", new { materialNumber = "M1" })).Message);
    }

    [Fact]
    public async Task MinPackQtyIsTheErpValueInThousands()
    {
        // The ERP value 0.25 times 1000 gives 250.
        Assert.Equal(250m, (decimal)(await app.PostAsync("thirdSys/GetErpMaterialMinPackQty", new { materialNumber = "M1" })).Result);
        Assert.Equal("[MaterialNumber]物料编码不能为空", (await app.PostAsync("thirdSys/GetErpMaterialMinPackQty", new { })).Message);
    }

    [Fact]
    public async Task LaserPrintSendsTheCodesToTheEngraverAndKeepsItsAnswers()
    {
        // LB1 and LB2 belong to order MO1, LB3 to MO2.
        data.AddRange(new BarBarcode { Id = ProjData.NewId(), Barcode = "LB1", SourceBillNo = "MO1", Qty = 1 }, new BarBarcode { Id = ProjData.NewId(), Barcode = "LB2", SourceBillNo = "MO1", Qty = 1 },
            new BarBarcode { Id = ProjData.NewId(), Barcode = "LB3", SourceBillNo = "MO2", Qty = 1 });
        // One unknown code rejects the whole batch, as does mixing orders below.
        Assert.Equal("没有找到条码[NO1]", (await app.PostAsync("projLaserPrint/print", new[] { "LB1", "NO1" })).Message);
        Assert.Equal("不能选不同生产订单条码", (await app.PostAsync("projLaserPrint/print", new[] { "LB1", "LB3" })).Message);

        // The device and address in the prefix are resolved through MO1's machine JT1 to EQ1 and
        // 127.0.0.1.
        Assert.StartsWith("设备[EQ1], IP地址[127.0.0.1]: ", (await app.PostAsync("projLaserPrint/print", new[] { "LB1" })).Message); // no engraver listening yet
        var (r, sent) = await PrintTo(["\u0002$Data_OK\u0003", "\u0002$MarkStart_OK_LB1\u0003", "\u0002$MarkStart_NG_LB2\u0003", "\u0002$MarkAllData_OK\u0003"], "LB1", "LB2");
        Assert.True(r.Ok && (bool)r.Result["isSuccess"], r.ToString());
        // The engraver receives one framed Data command with the codes joined by commas.
        Assert.Equal("\u0002$Data_LB1,LB2\u0003", sent);
        var codes = data.Db.Queryable<BarBarcode>().Where(u => u.SourceBillNo == "MO1").OrderBy(u => u.Barcode).ToList();
        // Both MO1 codes are flagged as sent to EQ1, including LB2, whose mark failed.
        Assert.All(codes, u => Assert.True(u.IsLaserPrintSend && u.DeviceName == "EQ1"));
        // The list is ordered by barcode, so index 1 is LB2; its NG reply sets both its laser
        // status and its barcode status.
        Assert.Equal(ProjLaserPrintStatus.PRINT_NG, codes[1].LaserPrintStatus);
        Assert.Equal(BarcodeStatus.NG, codes[1].Status);
        // A code already sent is refused until resetBarcode clears its flag.
        Assert.Equal("条码[LB1]已发送镭雕机成功, 请刷新后重新选择", (await app.PostAsync("projLaserPrint/print", new[] { "LB1" })).Message);
        Assert.True((await app.PostAsync("projLaserPrint/resetBarcode", new[] { "LB1" })).Ok);
        Assert.False(data.Db.Queryable<BarBarcode>().First(u => u.Barcode == "LB1").IsLaserPrintSend);
    }

    /// <summary>Prints codes with an engraver on port 9001 that reads the command, writes each of writes 0.3 s apart and closes; gives the answer and the command.</summary>
    private async Task<(Envelope, string)> PrintTo(string[] writes, params string[] codes)
    {
        var listener = new TcpListener(IPAddress.Loopback, 9001);
        // ReuseAddress lets each call bind 9001 again right after the previous listener stopped.
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Start();
        try
        {
            // The device runs alongside the request: it accepts one connection and reads the
            // command in a single receive of at most 1024 bytes.
            var device = Task.Run(async () =>
            {
                using var socket = await listener.AcceptSocketAsync();
                var buffer = new byte[1024];
                var sent = Encoding.UTF8.GetString(buffer, 0, await socket.ReceiveAsync(buffer));
                // Writes go out 300 ms apart, and the socket closes when the task ends after the
                // last one.
                foreach (var write in writes)
                {
                    await socket.SendAsync(Encoding.UTF8.GetBytes(write));
                    await Task.Delay(300);
                }
                return sent;
            });
            // The 30 s bound makes a server that waits forever for a reply fail the test instead
            // of hanging it.
            var r = await app.PostAsync("projLaserPrint/print", codes).WaitAsync(TimeSpan.FromSeconds(30));
            return (r, await device);
        }
        finally { listener.Stop(); }
    }

    [Fact]
    public async Task LaserPrintFailsWhenTheEngraverClosesBeforeItsFinalReply()
    {
        data.AddRange(new BarBarcode { Id = ProjData.NewId(), Barcode = "LD1", SourceBillNo = "MO1", Qty = 1 });
        // Only the Data reply arrives before the socket closes, so the print fails with the
        // disconnection message.
        Assert.Equal("设备[EQ1], IP地址[127.0.0.1]: 镭雕机已断开连接", (await PrintTo(["\u0002$Data_OK\u0003"], "LD1")).Item1.Message);
    }

    [Fact]
    public async Task LaserPrintReadsRepliesThatArriveTogetherOrInParts()
    {
        data.AddRange(new BarBarcode { Id = ProjData.NewId(), Barcode = "LE1", SourceBillNo = "MO1", Qty = 1 }, new BarBarcode { Id = ProjData.NewId(), Barcode = "LE2", SourceBillNo = "MO1", Qty = 1 });
        // The first write packs three replies and half of the fourth; the second write completes
        // it, so the test expects replies split at ETX and joined across reads.
        var (r, _) = await PrintTo(["\u0002$Data_OK\u0003\u0002$MarkStart_OK_LE1\u0003\u0002$MarkStart_NG_LE2\u0003\u0002$MarkAll", "Data_OK\u0003"], "LE1", "LE2");
        Assert.True(r.Ok && (bool)r.Result["isSuccess"], r.ToString());
        // LE1 ends finished and LE2 NG, matching their MarkStart replies.
        Assert.Equal([ProjLaserPrintStatus.PRINT_FINISH, ProjLaserPrintStatus.PRINT_NG],
            data.Db.Queryable<BarBarcode>().Where(u => u.Barcode.StartsWith("LE")).OrderBy(u => u.Barcode).ToList().Select(u => u.LaserPrintStatus));
    }

    [Fact]
    public async Task PressLinePushNeedsOneDeviceWithASpotCheck()
    {
        // The rows differ only in device number, so each call isolates one check.
        object Row(string device) => new { moBillNo = "MO1", beginDate = "2026-12-01 08:00", endDate = "2026-12-01 09:00", qualifiedQty = 5, produceQty = 5, deviceNo = device };
        Assert.Equal("明细数据不能传不同设备号", (await app.PostAsync("thirdSys/PressLineDataPush", new { data = new[] { Row("D1"), Row("D2") } })).Message);
        // An empty device number is reported with a 1-based row and the field name.
        Assert.Equal("第[1]行, 字段[DeviceNo]不能为空", (await app.PostAsync("thirdSys/PressLineDataPush", new { data = new[] { Row("") } })).Message);
        // D9 has no spot-check record.
        Assert.Equal("没有找到设备[D9]点检记录", (await app.PostAsync("thirdSys/PressLineDataPush", new { data = new[] { Row("D9") } })).Message);
    }

    [Fact]
    public async Task PressLinePushMakesOneBarcodeARow()
    {
        var press = Directory.CreateDirectory(Path.Combine(folder, "press")).FullName;
        // This folder holds order MO0009, whose material PM1 names PL_BAR as its barcode rule.
        File.WriteAllText(Path.Combine(press, "PRD_MO.json"), """[{"FID":700,"FBillNo":"MO0009","FMaterialId":{"FMasterId":502,"FNumber":"PM1"},"FTreeEntity":[{"FEntryID":701,"FQty":100}]}]""");
        File.WriteAllText(Path.Combine(press, "BD_MATERIAL.json"), """[{"FMATERIALID":502,"FMasterId":502,"FNumber":"PM1","F_asdf_Text_apv":"PL_BAR"}]""");
        K3CloudStore.DataFolder = press;
        // Code rules SCPC and PL_BAR, with prefixes SC and PL, are bound to the batch number and
        // barcode properties under the K3CloudPrdMoService key.
        foreach (var (property, rule) in new[] { ("BatchNo", "SCPC"), ("Barcode", "PL_BAR") })
        {
            await data.Rule(rule, "BarBarcode", rule[..2]);
            data.Add(new BarBarcodeCodeRule { FuncKey = "K3CloudPrdMoService", PropertyName = property, CodeRuleId = data.Db.Queryable<SysCodeRule>().First(u => u.Number == rule).Id });
        }
        // The pushed rows carry no order number; this report ties device DEV-P to MO0009 and PM1,
        // and the mapping gives DEV-P a printer.
        data.Add(new ProjDcReport { Number = "DC-P", Name = "DC-P", PdaDevice = "DEV-P", MoBillNo = "MO0009", MaterialNumber = "PM1", CreateTime = DateTime.Now });
        data.Add(new ProjBarPrintMapping { Number = "DEV-P", Name = "DEV-P", PrintName = "PRN-1" });
        object Row(int qty) => new { beginDate = "2026-12-01 08:00", endDate = "2026-12-01 09:00", qualifiedQty = qty, produceQty = qty, deviceNo = "DEV-P" };
        var r = await app.PostAsync("thirdSys/PressLineDataPush", new { data = new[] { Row(5000), Row(3000) } });
        Assert.True(r.Ok, r.ToString());
        var rows = data.Db.Queryable<ProjPressLineData>().Where(u => u.MoBillNo == "MO0009").ToList();
        // Each pushed row yields one barcode, linked by PressLineDataId: 5000 qualified gives a
        // barcode of 5, and 3000 gives one of 3.
        Assert.Equal(["3000:3", "5000:5"], data.Db.Queryable<BarBarcode>().Where(u => u.SourceBillNo == "MO0009").ToList()
            .Select(u => $"{rows.Single(d => d.Id == u.PressLineDataId).QualifiedQty:0}:{u.Qty:0}").Order());
    }

    [Fact]
    public async Task InventoryComparisonPagesTheLotsOneSideHoldsMoreOf()
    {
        // ERP stock holds 8 of CMP-1 lot L1 and 5 of CMP-2 lot L2, in stock 3001, location 4001,
        // org 100.
        File.WriteAllText(Path.Combine(folder, "STK_Inventory.json"), """
            [{"FID":801,"FMaterialId":{"FNumber":"CMP-1","FName":"原料一"},"FLot":{"FName":"L1"},"FStockOrgId":{"FNumber":"100","FName":"总公司"},"FBaseQty":8,
              "FStockId":{"FID":3001,"FNumber":"CK01","FName":"原料仓"},"FStockLocId":4001,"FBaseUnitId":{"FNumber":"PCS"},"FOwnerId":{"FNumber":"O1"}},
             {"FID":802,"FMaterialId":{"FNumber":"CMP-2","FName":"原料二"},"FLot":{"FName":"L2"},"FStockOrgId":{"FNumber":"100","FName":"总公司"},"FBaseQty":5,
              "FStockId":{"FID":3001,"FNumber":"CK01","FName":"原料仓"},"FStockLocId":4001,"FBaseUnitId":{"FNumber":"PCS"},"FOwnerId":{"FNumber":"O1"}}]
            """);
        // Local master data carries the ERP keys through EsNumber and EsId: unit PCS, warehouse
        // 100, area 3001, location 4001, owner O1.
        var unit = data.Add(new BdUnit { Number = "U-CMP", Name = "个", EsNumber = "PCS" });
        var wh = data.Add(new BdWarehouse { Number = "100", Name = "总仓", EsNumber = "100" });
        var area = data.Add(new BdWhArea { Number = "CK01", Name = "原料仓", EsId = "3001", WarehouseId = wh });
        var loc = data.Add(new BdWhLoc { Number = "LOC1", Name = "货位", EsId = "4001", WarehouseId = wh, WhAreaId = area });
        var owner = data.Add(new BdOwner { Number = "O1", Name = "货主", EsNumber = "O1" });
        // Local stock is 10 of CMP-1/L1 and 3 of CMP-2/L2.
        foreach (var (number, lot, qty) in new[] { ("CMP-1", "L1", 10m), ("CMP-2", "L2", 3m) })
        {
            var m = data.Add(new BdMaterial { Number = number, Name = number, EsNumber = number, UnitId = unit });
            data.Add(new StkInventory { MaterialId = m, BatchNo = lot, WarehouseId = wh, WhAreaId = area, WhLocId = loc, OwnerId = owner, UnitId = unit, Qty = qty });
        }
        // Each item renders as material:lot:ERP quantity:difference; with accordingTo 1 only CMP-1
        // appears (10 − 8 = 2), and with 2 only CMP-2 (5 − 3 = 2).
        async Task<string> Page(string accordingTo) => string.Join(",", (await app.PostAsync("projInventoryComparisonReport/page", new { page = 1, pageSize = 10, accordingTo })).Result["items"].AsArray()
            .Select(u => $"{u["materialNumber"]}:{u["batchNo"]}:{(decimal)u["k3InvQty"]:0}:{(decimal)u["difference"]:0}"));
        Assert.Equal("CMP-1:L1:8:2", await Page("1")); // more here than in the ERP
        Assert.Equal("CMP-2:L2:5:2", await Page("2")); // more in the ERP than here
    }
}
