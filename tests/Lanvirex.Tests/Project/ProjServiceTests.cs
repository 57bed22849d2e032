/*
 * Drives the endpoints that outside systems feed: inspection sheets, third-system pushes, device
 * records, customer barcodes, press-line data, barcode quantity adjustment and ASN sync. Fixtures
 * go in through ProjData. Device tables go through DeviceDb, a scope of a second tenant
 * connection. The ASN test points the API address in configuration at local listeners. It also
 * points K3CloudStore.DataFolder at a temporary folder with a sale order JSON file, and it
 * restores both in finally.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Kingdee.CDP.WebApi.SDK.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Lannolia;
using Lanvirex.Core.Entity.Zf;
using Lanvirex.Core.Enum;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Xunit;

namespace Lanvirex.Tests.Project;

/// <summary>The project services fed by outside systems: inspection sheets, third-system pushes, device records (the device store 1300000000003),
/// customer barcodes and press-line data.</summary>
public class ProjServiceTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// Inserts go into the main store that the endpoints read.
    /// </summary>
    private readonly ProjData data = new(app);
    /// <summary>
    /// Device records live on a separate tenant connection. Rows written through this scope are
    /// read by the device report endpoints.
    /// </summary>
    private ISqlSugarClient DeviceDb => data.Db.AsTenant().GetConnectionScope("1300000000003");

    [Fact]
    public async Task InspectionSheetWritesQualifiedQtyOnTheNoticeLines()
    {
        var m = data.Add(new BdMaterial { Number = "IS-M1", Name = "壳体" });
        var notice = data.Add(new StkInNotice { BillNo = "RK1", EsBillNo = "ES-RK1" });
        data.AddRange(new StkInNoticeEntry { Id = notice, EntryId = ProjData.NewId(), Seq = 1, MaterialId = m, Qty = 10 },
            new StkInNoticeEntry { Id = notice, EntryId = ProjData.NewId(), Seq = 2, MaterialId = m, Qty = 5 });
        var r = await app.PostAsync("inspectionSheet/inspectionAdd", new { billNo = "JY1", details = new[] { new { esBillNo = "ES-RK1", seq = 2, materialNumber = "IS-M1", qty = 4, refuseQty = 1 } } });
        Assert.True(r.Ok, r.ToString());
        var line = data.Db.Queryable<StkInNoticeEntry>().First(u => u.Id == notice && u.Seq == 2);
        // qty goes to QtyQualified and refuseQty to QtyUnqualified.
        Assert.Equal("4:1", $"{line.QtyQualified:0}:{line.QtyUnqualified:0}");
        Assert.Contains("单号：ES-X，不存在", (await app.PostAsync("inspectionSheet/inspectionAdd", new { billNo = "JY2", details = new[] { new { esBillNo = "ES-X", seq = 1, materialNumber = "IS-M1" } } })).Message);
        Assert.Contains("单号：JY3，物料：IS-M1，不存在", (await app.PostAsync("inspectionSheet/inspectionAdd", new { billNo = "JY3", details = new[] { new { esBillNo = "ES-RK1", seq = 9, materialNumber = "IS-M1", qty = 1 } } })).Message);
        // Each of the two refused calls leaves one failed log row.
        Assert.Equal(2, data.Db.Queryable<EsSyncRequestResLog>().Count(u => !u.IsSuccess));
    }

    /// <summary>
    /// One pushed inspection row. Each default can be overridden to trigger one validation.
    /// </summary>
    private static object Inspection(string type, string barcode, string device = "DEV1", string uid = null, string project = "P1", string status = "合格") =>
        new { inspectionType = type, uId = uid, deviceNo = device, barcode, projectName = project, inspectionNo = "N1", date = "2026-12-01", serialNumber = "S1", status, testInfo = "ok" };

    [Fact]
    public async Task InspectionDataPushKeepsTheRowsUnderTheDevicesLastSpotCheck()
    {
        data.Add(new ProjDcReport { Number = "DC1", Name = "DC1", PdaDevice = "DEV1", MoBillNo = "MO-OLD", MaterialNumber = "X", CreateTime = DateTime.Now.AddHours(-1) });
        // Both reports are for DEV1. DC2 is the newer one, so its MO9 and PM9 are the values the
        // pushed rows take.
        data.Add(new ProjDcReport { Number = "DC2", Name = "DC2", PdaDevice = "DEV1", MoBillNo = "MO9", MaterialNumber = "PM9", CreateTime = DateTime.Now });
        var r = await app.PostAsync("thirdSys/InspectionDataPush", new { data = new[] { Inspection("C", "IB1", uid: "u1"), Inspection("C", "IB2") } });
        // The result lists the accepted barcodes, joined with commas.
        Assert.Equal("IB1,IB2", (string)r.Result);
        Assert.Equal(["IB1:MO9:PM9", "IB2:MO9:PM9"], data.Db.Queryable<ProjInspectionData>().OrderBy(u => u.Barcode).ToList().Select(u => $"{u.Barcode}:{u.MoBillNo}:{u.MaterialNumber}"));
        // u1 was pushed less than an hour earlier, so the repeat is refused.
        Assert.Equal("Uid[u1]一小时内已上传, 不处理!", (await app.PostAsync("thirdSys/InspectionDataPush", new { data = new[] { Inspection("C", "IB3", uid: "u1") } })).Message);
        // Every row of one push must share one inspection type.
        Assert.Equal("有不同的电测类型", (await app.PostAsync("thirdSys/InspectionDataPush", new { data = new[] { Inspection("C", "IB3"), Inspection("A", "IB4") } })).Message);
        // The check runs per row, and the message names row 2 and the field ProjectName.
        Assert.Equal("第[2]行, 字段[ProjectName]不能为空", (await app.PostAsync("thirdSys/InspectionDataPush", new { data = new[] { Inspection("C", "IB3"), Inspection("C", "IB4", project: "") } })).Message);
        // DEV2 has no spot check report.
        Assert.Equal("没有找到设备[DEV2]点检记录", (await app.PostAsync("thirdSys/InspectionDataPush", new { data = new[] { Inspection("C", "IB3", "DEV2") } })).Message);
        Assert.Equal("不支持的类型[Z]", (await app.PostAsync("thirdSys/InspectionDataPush", new { data = new[] { Inspection("Z", "IB3") } })).Message);
        // type A checks each barcode against the order of the spot check
        data.AddRange(data.Barcode("IB5", src: "MO-X"));
        // For type A, the barcode's source bill MO-X must equal the spot check's MO9.
        Assert.Equal("点检订单号[MO9], 条码订单号[MO-X]不一致", (await app.PostAsync("thirdSys/InspectionDataPush", new { data = new[] { Inspection("A", "IB5") } })).Message);
        data.AddRange(data.Barcode("IB6", src: "MO9"));
        // A type A push that goes through returns an empty result.
        Assert.Equal("", (string)(await app.PostAsync("thirdSys/InspectionDataPush", new { data = new[] { Inspection("A", "IB6", status: "不合格") } })).Result);
        var bar = data.Db.Queryable<BarBarcode>().First(u => u.Barcode == "IB6");
        // The barcode takes the pushed status and the id of the stored inspection row, and that
        // row carries MO9.
        Assert.Equal("不合格:MO9", $"{bar.InspectionDataStatus}:{data.Db.Queryable<ProjInspectionData>().First(u => u.Id == bar.InspectionDataId).MoBillNo}");
    }

    [Fact]
    public async Task DeviceRecordsPageTogetherAndShowTheirLogs()
    {
        // ZB1 is a ZF process record with a log and an image. ZB2 is a Lannolia record on the same
        // line.
        var zf = new ProcessRecord { Id = ProjData.NewId(), Barcode = "ZB1", PrdLine = "L1", ProcessName = "Ccd", IsSuccess = true, CreateTime = DateTime.Now };
        DeviceDb.Insertable(zf).ExecuteCommand();
        DeviceDb.Insertable(new LannoliaProcessRecord { Id = ProjData.NewId(), Barcode = "ZB2", PrdLine = "L1", ProcessName = "QiMi", CreateTime = DateTime.Now }).ExecuteCommand();
        var log = new ProcessRecordLog { Id = ProjData.NewId(), ProcessRecordId = zf.Id, Barcode = "ZB1", ProcessName = "Ccd", IsSuccess = true, Data = """{"a":"1.5,2.5"}""", CreateTime = DateTime.Now };
        DeviceDb.Insertable(log).ExecuteCommand();
        DeviceDb.Insertable(new ProcessRecordImage { Id = ProjData.NewId(), ProcessRecordId = zf.Id, ProcessRecordLogId = log.Id, Url = "/img/1.png" }).ExecuteCommand();
        DeviceDb.Insertable(new SpotCheckRecord { Id = ProjData.NewId(), PartNumber = "PN1", Barcodes = "ZB1,ZB2", IsSuccess = true }).ExecuteCommand();
        DeviceDb.Insertable(new SpotCheckRecordLog { Id = ProjData.NewId(), PartNumber = "PN1", Barcode = "ZB1", ErrorMsg = "偏高" }).ExecuteCommand();

        var page = await app.PostAsync("projZfReport/zfReportPage", new { page = 1, pageSize = 10, prdLine = "L1" });
        // One page merges both record tables: type 1 is the ZF record ZB1, type 2 the Lannolia
        // record ZB2.
        Assert.Equal(["1:ZB1", "2:ZB2"], page.Result["items"].AsArray().Select(u => $"{u["type"]}:{u["barcode"]}").Order());
        var detail = await app.PostAsync("projZfReport/zfGetDetail", new { id = zf.Id });
        // The detail nests each log's images under that log.
        Assert.Equal("/img/1.png", (string)detail.Result["processRecordLogInfos"][0]["images"][0]["url"]);
        // The id belongs to the ZF table, so the Lannolia lookup cannot find it.
        Assert.Equal($"没有找到[{zf.Id}]流程执行情况", (await app.PostAsync("projZfReport/lannoliaGetDetail", new { id = zf.Id })).Message);
        // The filter value "PN" finds the part number PN1.
        Assert.Equal("ZB1,ZB2", (string)(await app.PostAsync("projZfSpotCheckReport/zfReportPage", new { page = 1, pageSize = 10, partNumber = "PN" })).Result["items"][0]["barcodes"]);
        Assert.Equal("偏高", (string)(await app.PostAsync("projZfSpotCheckReport/zfReportLogPage", new { page = 1, pageSize = 10, barcode = "ZB1" })).Result["items"][0]["errorMsg"]);

        // the CCD values go to the ERP once the barcode is known here
        Assert.Equal("系统没有找到条码[ZB1]", (string)(await app.PostAsync("projZfReport/zfPushK3Cloud", new { barcode = "ZB1" })).Result);
        // Once the barcode exists in the main store, with material ZM1, the push can go through.
        data.AddRange(data.Barcode("ZB1", mat: "ZM1"));
        Assert.Matches("^单据\\[ZB1.*\\]保存成功$", (string)(await app.PostAsync("projZfReport/zfPushK3Cloud", new { barcode = "ZB1" })).Result);
        // The pushed log is marked uploaded.
        Assert.True(DeviceDb.Queryable<ProcessRecordLog>().First(u => u.Id == log.Id).UploadFlag);
        // The only log is already marked uploaded, so a second push finds nothing to send.
        Assert.Equal("没有可回传的数据", (await app.PostAsync("projZfReport/zfPushK3Cloud", new { barcode = "ZB1" })).Message);
    }

    [Fact]
    public async Task CustomerBarcodesAreNumberedByTheirRuleAndMatchedToTheLabelTemplate()
    {
        // Customer barcodes number from CB plus a 3-digit serial.
        await data.Rule("CustBar", "BarBarcode", "CB");
        var rule = data.Db.Queryable<SysCodeRule>().First(u => u.Number == "CustBar").Id;
        // A barcode value of the form "codeRuleId_<id>" asks the build to number the barcode from
        // that rule. Material 501 and customer 900 are the keys of the template match below.
        object Bar(string material = "501") => new { barcode = $"codeRuleId_{rule}", materialId = material, customerId = "900", materialNumber = "M1", qty = 5 };
        // The build returns a transaction id, which the page then filters on.
        var tran = (long)(await app.PostAsync("projCustomerBarbarcode/build", new { barcodes = new[] { Bar(), Bar() } })).Result;
        var page = await app.PostAsync("projCustomerBarbarcode/page", new { page = 1, pageSize = 10, buildTranId = tran });
        Assert.Equal(["CB001", "CB002"], page.Result["items"].AsArray().Select(u => (string)u["barcode"]).Order());
        // All barcodes in one build must share material and customer.
        Assert.Equal("条码物料或者客户不一致", (await app.PostAsync("projCustomerBarbarcode/build", new { barcodes = new[] { Bar(), Bar("502") } })).Message);

        var ids = page.Result["items"].AsArray().Select(u => (long)u["id"]).ToArray();
        Assert.Equal("没有匹配的打印模板", (await app.PostAsync("projCustomerBarbarcode/getTemplateId", new { ids })).Message);
        data.Add(new ProjLabelCompliance { BillNo = "LC9", MaterialId = 501, CustomerId = 900, TemplateId = 66 });
        // A label compliance row for material 501 and customer 900 supplies template 66.
        Assert.Equal(66, (long)(await app.PostAsync("projCustomerBarbarcode/getTemplateId", new { ids })).Result);

        // Resetting the rule's series makes the next build start again at CB001.
        Assert.True((await app.PostAsync("projCustomerBarbarcode/resetCodeRuleSeries", new { ids = new[] { rule } })).Ok);
        tran = (long)(await app.PostAsync("projCustomerBarbarcode/build", new { barcodes = new[] { Bar() } })).Result;
        Assert.Equal("CB001", (string)(await app.PostAsync("projCustomerBarbarcode/page", new { page = 1, pageSize = 10, buildTranId = tran })).Result["items"][0]["barcode"]);
    }

    [Fact]
    public async Task PressLineDataComesWithBothSolsides()
    {
        var id = data.Add(new ProjPressLineData { Number = "PL1", Name = "PL1", MoBillNo = "MO1" });
        // A row is linked to the press-line data through either Solside1Id or Solside2Id: one
        // through the first, two through the second.
        data.AddRange(new ProjPressLineDataSolside { Id = ProjData.NewId(), Solside1Id = id }, new ProjPressLineDataSolside { Id = ProjData.NewId(), Solside2Id = id },
            new ProjPressLineDataSolside { Id = ProjData.NewId(), Solside2Id = id });
        var r = await app.PostAsync("projBdService/projPressLineDataSolside", new { id });
        Assert.Equal("1:2", $"{r.Result["solside1"].AsArray().Count}:{r.Result["solside2"].AsArray().Count}");
    }

    [Fact]
    public async Task LannoliaDeviceCheckPassesAndAcceptsData()
    {
        // A result of 0 is the passing result for this barcode and device.
        Assert.Equal(0, (int)(await app.PostAsync("projLannolia/checkBarcodeAndDevice", new { barcode = "B1", device = "D1" })).Result);
        Assert.True((await app.PostAsync("projLannolia/uploadDeviceData", new { barcode = "B1", device = "D1", isSuccess = true, data = "x" })).Ok);
    }

    [Fact]
    public async Task AdjustBarcodeQuantityTakesALossFromTheBarcodesInTurnAndAGainOnTheFirst()
    {
        var m = data.Add(new BdMaterial { Number = "AQ-M", Name = "标签料" });
        // Both barcodes hold 5 at warehouse 1, area 2, location 3 and match the input below. Each
        // has a BarBarcode twin with the same code.
        var codes = new[] { "AQ1", "AQ2" }.Select(c => data.Add(new BdBarcode { Barcode = c, MaterialId = m, Qty = 5, WarehouseId = 1, WhAreaId = 2, WhLocId = 3, Status = BdBarcodeStatus.二维码解析 })).ToArray();
        data.AddRange(new BarBarcode { Id = ProjData.NewId(), Barcode = "AQ1", Qty = 5 }, new BarBarcode { Id = ProjData.NewId(), Barcode = "AQ2", Qty = 5 });
        // Lists the quantities of both tables, ordered by code, as "AQ1,AQ2|AQ1,AQ2".
        string Qtys() => string.Join(",", data.Db.Queryable<BdBarcode>().Where(u => u.MaterialId == m).OrderBy(u => u.Barcode).ToList().Select(u => $"{u.Qty:0}")) + "|" +
            string.Join(",", data.Db.Queryable<BarBarcode>().Where(u => u.Barcode.StartsWith("AQ")).OrderBy(u => u.Barcode).ToList().Select(u => $"{u.Qty:0}"));
        object Input(decimal qty) => new { list = new[] { new { materialId = m, warehouseId = 1, whAreaId = 2, whLocId = 3, qty } } };
        // A loss of 7 is taken from the barcodes in turn: AQ1 5→0, then AQ2 5→3. The twins follow.
        Assert.Equal("调整完成", (string)(await app.PostAsync("projInventoryBarcodeComparisonReport/adjustBarcodeQuantity", Input(-7))).Result);
        Assert.Equal("0,3|0,3", Qtys());
        // A gain of 2 goes to the first barcode only: AQ1 0→2.
        Assert.True((await app.PostAsync("projInventoryBarcodeComparisonReport/adjustBarcodeQuantity", Input(2))).Ok);
        Assert.Equal("2,3|2,3", Qtys());
        // Three logs: two barcodes were changed by the loss and one by the gain.
        Assert.Equal(3, data.Db.Queryable<BdBarcodeLog>().Count(u => u.MaterialId == m));
    }

    [Fact]
    public async Task AsnSyncRunsOneRequestAtATime()
    {
        // A listener of this machine as the address of the ASN details: it holds the first sync that asks.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        app.Services.GetRequiredService<IConfiguration>()["AlnedorApi:ApiUrl"] = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        // The current DataFolder is saved so that finally can restore it and delete the folder.
        var (folder, oldFolder) = (Directory.CreateTempSubdirectory("k3cloud-asn-").FullName, K3CloudStore.DataFolder);
        try
        {
            // Three syncs of the same shipment start together.
            var syncs = Enumerable.Range(0, 3).Select(_ => app.PostAsync("projBarPackage/syncAlnedorAsn", new { shipmentNum = "ASN1" })).ToList();
            // The first sync's connection is held open, so its request is still running while the
            // check below runs.
            using (await listener.AcceptSocketAsync().WaitAsync(TimeSpan.FromSeconds(30)))
            {
                await Task.Delay(1000);
                // After one second no second connection is waiting, so the other syncs did not
                // call while the first was running.
                Assert.False(listener.Pending()); // the other two syncs did not ask while the first one ran
            }
            // Exactly two syncs finish Ok with a null result, and neither of them reached the
            // listener. Disposing the socket ends the first sync.
            Assert.Equal(2, (await Task.WhenAll(syncs)).Count(u => u.Ok && u.Result == null));

            // Of two shipments, the one that the sale orders cannot cover is listed among the errors, with no stack trace.
            using var http = new HttpListener();
            // A second listener, on a free port, now answers with shipment data.
            var url = $"http://127.0.0.1:{AppFactory.FreePort()}";
            http.Prefixes.Add(url + "/");
            http.Start();
            app.Services.GetRequiredService<IConfiguration>()["AlnedorApi:ApiUrl"] = url;
            // Order PO8 has two open lines: CM8 and CM9, each with 30 left to deliver.
            File.WriteAllText(Path.Combine(folder, "SAL_SaleOrder.json"), """
                [{"FID":1,"F_asdf_Text3":"PO8","FMrpCloseStatus":"A","FSaleOrderEntry":[{"FEntryID":11,"FMaterialId":{"FNumber":"M8"},"FMapId":{"FNumber":"CM8"},"FCloseStatus":"A","FDeliRemainQty":30},
                  {"FEntryID":12,"FMaterialId":{"FNumber":"M9"},"FMapId":{"FNumber":"CM9"},"FCloseStatus":"A","FDeliRemainQty":30}]}]
                """);
            // The sync reads the sale orders from this folder.
            K3CloudStore.DataFolder = folder;
            var sync = app.PostAsync("projBarPackage/syncAlnedorAsn", new { shipmentNum = "ASN8" });
            var asn = await http.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(30));
            object Shipment(string no, string po, string material, int qty) => new { SHIPMENT_HEADER = new { SHIPMENT_NUM = no }, SHIPMENT_LINE = new[] { new { PO_NUMBER = po, MATERIAL_CODE = material, SHIPMENT_QTY = qty + "" } } };
            // ASN8 asks for 30 of CM8, which fits the 30 left. ASN9 asks for 100 of CM9, above its
            // 30.
            await asn.Response.OutputStream.WriteAsync(JsonSerializer.SerializeToUtf8Bytes(new { type = "success", result = new { result = new { SHIPMENT_LIST = new[] { Shipment("ASN8", "PO8", "CM8", 30), Shipment("ASN9", "PO8", "CM9", 100) } } } }));
            asn.Response.Close();
            var r = await sync;
            Assert.True(r.Ok, r.ToString());
            // One bill is saved for ASN8. ASN9 appears only as an error line, with its 100 against
            // the 30 on the order, and no stack trace.
            Assert.Matches(@"^单据\[\w+\]保存成功\r\n错误信息: 客户订单号\[PO8\],客户物料号\[CM9\],数量\[100\],K3单据数量为\[30\]$", (string)r.Result);
        }
        finally { listener.Stop(); K3CloudStore.DataFolder = oldFolder; Directory.Delete(folder, true); }
    }
}
