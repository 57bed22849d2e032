/*
 * Integration tests for the project report endpoints, run against the shared AppFactory host. Each
 * test seeds its own rows through ProjData, calls one report route over HTTP, and flattens the
 * returned rows into a joined string so a single assertion checks which rows came back and their
 * computed fields. Basics gives each test a unit, two materials and a warehouse under a key of its
 * own, so tests sharing the fixture's database don't filter into each other's rows. The PDF, Excel
 * and adjustment tests go further and check the exported file contents or the stock that was
 * written.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Project;

/// <summary>The project reports: each runs its page query on rows seeded here and is checked on a value it works out.</summary>
public class ReportTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// Seeding helper over the same app. Add inserts one entity and returns its id, which is used
    /// as a long foreign key below. AddRange inserts rows that already carry their ids. Db gives
    /// direct queries and updates.
    /// </summary>
    private readonly ProjData data = new(app);

    /// <summary>
    /// Posts to a route and fails with the whole response text when the call isn't Ok, so a broken
    /// report shows its error rather than a null dereference. The returned array is the "items"
    /// member of the paged result.
    /// </summary>
    private async Task<System.Text.Json.Nodes.JsonArray> Items(string route, object input)
    {
        var r = await app.PostAsync(route, input);
        Assert.True(r.Ok, r.ToString());
        return r.Result["items"].AsArray();
    }

    /// <summary>
    /// With key "S1" this makes unit US1, raw material RMS1, product material PMS1 (both in that
    /// unit) and warehouse WS1. The tuple's names differ by caller (p or m2), but it is always
    /// these four ids.
    /// </summary>
    private (long Unit, long Material, long Material2, long Warehouse) Basics(string key)
    {
        var unit = data.Add(new BdUnit { Number = "U" + key, Name = "个" });
        return (unit, data.Add(new BdMaterial { Number = "RM" + key, Name = "原料" + key, UnitId = unit }), data.Add(new BdMaterial { Number = "PM" + key, Name = "成品" + key, UnitId = unit }),
            data.Add(new BdWarehouse { Number = "W" + key, Name = "仓" + key }));
    }

    [Fact]
    public async Task ShortageMaterialsListsUnderAllocatedLinesUnderTheirSourceBill()
    {
        var (unit, m, p, wh) = Basics("S1");
        // The header is partly allocated, and its work order and product material are what the
        // rows are expected to show.
        var notice = data.Add(new StkOutNotice { BillNo = "CK1", BillType = "SCYLQD", WorkBillNo = "MO-S1", EsBillNo = "ES1", ProductMaterialId = p, WarehouseId = wh, RealAllocateStatus = StkOutNoticeRealAllocateStatus.部分分配 });
        data.AddRange(new StkOutNoticeEntry { Id = notice, EntryId = ProjData.NewId(), Seq = 1, MaterialId = m, UnitId = unit, Qty = 10, RemainOutQty = 10, RealAllocateQty = 6 },
            new StkOutNoticeEntry { Id = notice, EntryId = ProjData.NewId(), Seq = 2, MaterialId = p, UnitId = unit, Qty = 10, RemainOutQty = 10, RealAllocateQty = 10 });
        // The filter "S1" is contained in both RMS1 and PMS1, so the fully allocated line is
        // dropped for its allocation, not for the filter.
        var rows = await Items("projShortageMaterialsReport/page", new { page = 1, pageSize = 10, materialNumber = "S1" });
        // sourceBillNo comes out as the work order MO-S1, not the bill CK1. The ":0" format drops
        // the decimals of the quantities.
        Assert.Equal("MO-S1:RMS1:PMS1:6", string.Join(",", rows.Select(u => $"{u["sourceBillNo"]}:{u["materialNumber"]}:{u["productMaterialNumber"]}:{(decimal)u["allocateQty"]:0}")));
    }

    [Fact]
    public async Task InventoryShortageListsOpenTaskLinesWithLessStockThanLeft()
    {
        var (unit, m, m2, wh) = Basics("I1");
        // The task is Executing, so it counts as open. The report is filtered on its source bill
        // CK-I1, not on its own number RW1.
        var task = data.Add(new StkTask { BillNo = "RW1", SrcBillNo = "CK-I1", SrcBillType = "SCYLQD", WarehouseId = wh, Status = StkTaskStatus.Executing });
        data.AddRange(new StkTaskEntry { Id = task, EntryId = ProjData.NewId(), Seq = 1, MaterialId = m, UnitId = unit, Qty = 12, RemainExecQty = 10 },
            new StkTaskEntry { Id = task, EntryId = ProjData.NewId(), Seq = 2, MaterialId = m2, UnitId = unit, Qty = 3, RemainExecQty = 3 });
        // For RMI1 only the 4 in the task's warehouse counts. The 50 in warehouse wh + 1 does not,
        // so 10 left against 4 in stock makes a shortage. RMI1 ignores it, so 10 left against 4 in
        // stock makes a shortage. RMI2 has 5 in stock for 3 left, so that line is absent.
        data.AddRange(new StkInventory { Id = ProjData.NewId(), MaterialId = m, WarehouseId = wh, Qty = 4 }, new StkInventory { Id = ProjData.NewId(), MaterialId = m, WarehouseId = wh + 1, Qty = 50 },
            new StkInventory { Id = ProjData.NewId(), MaterialId = m2, WarehouseId = wh, Qty = 5 });
        var rows = await Items("projInventoryShortageReport/page", new { page = 1, pageSize = 10, billNo = "CK-I1" });
        // qty is the remaining 10, not the line quantity 12.
        Assert.Equal("RMI1:10:4", string.Join(",", rows.Select(u => $"{u["materialNumber"]}:{(decimal)u["qty"]:0}:{(decimal)u["inventoryQty"]:0}")));
    }

    [Fact]
    public async Task InventoryShortageLeavesOutManuallyClosedLinesAndFiltersOnTheWorkOrder()
    {
        var (unit, m, m2, wh) = Basics("J1");
        // Two executing tasks from different source bills and work orders. The billNo filter
        // "CK-J" below matches both, and the work order filter picks one.
        var t1 = data.Add(new StkTask { BillNo = "RW-J1", SrcBillKey = "StkOutNotice", SrcBillNo = "CK-J1", WorkBillNo = "MO-05", WarehouseId = wh, Status = StkTaskStatus.Executing });
        var t2 = data.Add(new StkTask { BillNo = "RW-J2", SrcBillKey = "StkOutNotice", SrcBillNo = "CK-J2", WorkBillNo = "MO-06", WarehouseId = wh, Status = StkTaskStatus.Executing });
        // The id is kept so that this one line can be closed by hand through the API before the
        // report runs.
        var closed = ProjData.NewId();
        // No stock is seeded for these materials, so every open line with something left counts as
        // short. Only the manual close can remove a line.
        data.AddRange(new StkTaskEntry { Id = t1, EntryId = ProjData.NewId(), Seq = 1, MaterialId = m, UnitId = unit, Qty = 5, RemainExecQty = 5 },
            new StkTaskEntry { Id = t2, EntryId = closed, Seq = 1, MaterialId = m2, UnitId = unit, Qty = 2, RemainExecQty = 2 },
            new StkTaskEntry { Id = t2, EntryId = ProjData.NewId(), Seq = 2, MaterialId = m, UnitId = unit, Qty = 1, RemainExecQty = 1 });
        // manualClose answers with one result per entry, and the first must report isSuccess.
        Assert.True((await app.PostAsync("stkTask/manualClose", new { entryIds = new[] { closed } })).Result[0]["isSuccess"].GetValue<bool>());
        // Rows are sorted so the assertions don't depend on the report's paging order. bill
        // carries the task's source bill number.
        async Task<string> Rows(object input) => string.Join(",", (await Items("projInventoryShortageReport/page", input)).Select(u => $"{u["bill"]}:{u["materialNumber"]}").Order());
        // The closed RMJ2 line of CK-J2 is gone, while that task's other line for RMJ1 remains.
        Assert.Equal("CK-J1:RMJ1,CK-J2:RMJ1", await Rows(new { page = 1, pageSize = 10, billNo = "CK-J" }));
        Assert.Equal("CK-J1:RMJ1", await Rows(new { page = 1, pageSize = 10, workBillNo = "MO-05" }));
    }

    [Fact]
    public async Task BarcodeComparisonListsTheBatchesWhoseStockLabelsDifferFromStock()
    {
        var (unit, m, m2, wh) = Basics("B1");
        // Stock is 10 for RMB1 batch B1 and 5 for PMB1 batch B2.
        data.AddRange(new StkInventory { Id = ProjData.NewId(), MaterialId = m, BatchNo = "B1", WarehouseId = wh, Qty = 10 }, new StkInventory { Id = ProjData.NewId(), MaterialId = m2, BatchNo = "B2", WarehouseId = wh, Qty = 5 });
        // Stock-status labels: 4 + 3 = 7 for RMB1/B1 and 5 for PMB1/B2. Barcodes come out as
        // CMPB1-4, CMPB1-3 and CMPB2-5.
        foreach (var (material, batch, qty) in new[] { (m, "B1", 4m), (m, "B1", 3m), (m2, "B2", 5m) })
            data.Add(new BdBarcode { Barcode = $"CMP{batch}-{qty}", MaterialId = material, BatchNo = batch, Qty = qty, UnitId = unit, Status = BdBarcodeStatus.Stock });
        var rows = await Items("projInventoryBarcodeComparisonReport/page", new { page = 1, pageSize = 10, materialNumber = "RMB1" });
        // difference is label total minus stock: 7 − 10 = −3.
        Assert.Equal("RMB1:B1:10:7:-3", string.Join(",", rows.Select(u => $"{u["materialNumber"]}:{u["batchNo"]}:{(decimal)u["invQty"]:0}:{(decimal)u["barcodeQty"]:0}:{(decimal)u["difference"]:0}")));
        // PMB1's labels match its stock (5 against 5), so a batch with no difference is not
        // listed.
        Assert.Empty(await Items("projInventoryBarcodeComparisonReport/page", new { page = 1, pageSize = 10, materialNumber = "PMB1" }));
    }

    [Fact]
    public async Task PrisalorTransferShowsTheBarcodeSupplierAndTheDestinationArea()
    {
        var (unit, m, _, wh) = Basics("T1");
        var supplier = data.Add(new BdSupplier { Number = "SUP1", Name = "供应商一" });
        var area = data.Add(new BdWhArea { Number = "AT1", Name = "二期库区", WarehouseId = wh });
        // The supplier is set on the barcode only. The transfer has none.
        var bar = data.Add(new BdBarcode { Barcode = "TB1", MaterialId = m, SupplierId = supplier, Qty = 5, UnitId = unit });
        var bill = data.Add(new StkTransfer { BillNo = "DB-T1", WarehouseId = wh });
        var entry = ProjData.NewId();
        // The destination area is on the transfer line, and the barcode line reaches it through
        // RelEntryId = entry.
        data.AddRange(new StkTransferEntry { Id = bill, EntryId = entry, Seq = 1, MaterialId = m, UnitId = unit, Qty = 5, DestWhAreaId = area });
        data.AddRange(new StkTransferBarcodeEntry { Id = bill, EntryId = ProjData.NewId(), Seq = 1, RelEntryId = entry, BarcodeId = bar, MaterialId = m, Qty = 5, PushQty = 2 });
        // isPush false keeps the line whose pushQty 2 is still below its qty 5.
        var rows = await Items("projPrisalorTransferReport/page", new { page = 1, pageSize = 10, orderNo = "DB-T1", isPush = false });
        Assert.Equal("SUP1:二期库区:5:2", string.Join(",", rows.Select(u => $"{u["supplierNumber"]}:{u["whAreaName"]}:{(decimal)u["qty"]:0}:{(decimal)u["pushQty"]:0}")));
    }

    [Fact]
    public async Task PrisalorTransferPrintShowsTheOrderTheBatchSupplierAndTheDestinationArea()
    {
        var (unit, m, _, wh) = Basics("T2");
        var supplier = data.Add(new BdSupplier { Number = "SUP2", Name = "供应商二" });
        var area = data.Add(new BdWhArea { Number = "AT2", Name = "三期库区", WarehouseId = wh });
        // Here the supplier is reached through the batch file for LT2 and this material, because
        // no barcode is seeded.
        data.Add(new BdBatchFile { BatchNo = "LT2", MaterialId = m, SupplierId = supplier });
        var bill = data.Add(new StkTransfer { BillNo = "DB-T2", WarehouseId = wh });
        var entry = ProjData.NewId();
        data.AddRange(new StkTransferEntry { Id = bill, EntryId = entry, Seq = 1, MaterialId = m, UnitId = unit, Qty = 5, BatchNo = "LT2", DestWhAreaId = area });
        // The template is bound to the report through funcKey. Its new id is the call's Result.
        var template = (long)(await app.PostAsync("sysReportTemplate/add", new { number = "DB", name = "调拨", funcKey = "projPrisalorTransferReport" })).Result;
        // The raw client is used because the answer is a PDF, not the usual JSON envelope. The ids
        // are the transfer line ids, passed as strings.
        var pdf = await (await app.Client.PostAsync("/api/sysReportTemplate/exportToPdf", System.Net.Http.Json.JsonContent.Create(new
        {
            templateId = template, typeofIReportData = "Lanvirex.Application.ProjPrisalorTransferReportService, Lanvirex.Application", ids = new[] { entry.ToString() },
        }))).Content.ReadAsStringAsync();
        // The PDF is searched for each expected label line as the hex of its UTF-16 big-endian
        // bytes, the form in which the test expects the text to be written, rather than as plain
        // text.
        foreach (var line in new[] { "单据编号: DB-T2", "批号: LT2", "供应商编码: SUP2", "供应商名称: 供应商二", "库区: 三期库区" })
            Assert.Contains(Convert.ToHexString(System.Text.Encoding.BigEndianUnicode.GetBytes(line)), pdf);
    }

    [Fact]
    public async Task StaticInventoryGivesTheDifferenceOfOpenApprovedCounts()
    {
        var (unit, m, m2, wh) = Basics("C1");
        // Approved and still counting (盘点中), so it is open.
        var count = data.Add(new StkStockCount { BillNo = "PD-C1", BillType = "JTPD", WarehouseId = wh, DocumentStatus = DocumentStatus.已审核, StockCountStatus = StockCountStatus.盘点中 });
        // Approved but finished (盘点结束). Its large difference of 9 − 1 = 8 must not appear.
        var ended = data.Add(new StkStockCount { BillNo = "PD-C2", BillType = "JTPD", WarehouseId = wh, DocumentStatus = DocumentStatus.已审核, StockCountStatus = StockCountStatus.盘点结束 });
        // diffQty is book minus counted: 10 − 7 = 3 for RMC1 and 4 − 4 = 0 for RMC2.
        data.AddRange(new StkStockCountEntry { Id = count, EntryId = ProjData.NewId(), Seq = 1, MaterialId = m, AcctQty = 10, CountQty = 7 },
            new StkStockCountEntry { Id = count, EntryId = ProjData.NewId(), Seq = 2, MaterialId = m2, AcctQty = 4, CountQty = 4 },
            new StkStockCountEntry { Id = ended, EntryId = ProjData.NewId(), Seq = 1, MaterialId = m, AcctQty = 9, CountQty = 1 });
        // judgmentType ">" keeps only positive differences, so the zero line drops out and a
        // single row is left.
        var rows = await Items("projStaticInventoryReport/page", new { page = 1, pageSize = 10, judgmentType = ">" });
        Assert.Equal("PD-C1:RMC1:3", string.Join(",", rows.Select(u => $"{u["billNo"]}:{u["materialNumber"]}:{(decimal)u["diffQty"]:0}")));
    }

    [Fact]
    public async Task SupplierBarcodeQueryListsDeliveredBarcodesWithTheirSupplier()
    {
        var (unit, m, _, _) = Basics("Q1");
        var supplier = data.Add(new BdSupplier { Number = "SUPQ", Name = "供应商Q" });
        // QB1 has a delivery number and QB2 has an empty one. Only QB1 should be listed.
        foreach (var (code, no) in new[] { ("QB1", "SH-Q1"), ("QB2", "") })
        {
            // The barcode carries the supplier and material that the query filters and shows.
            var id = data.Add(new BdBarcode { Barcode = code, MaterialId = m, SupplierId = supplier, Qty = 8, UnitId = unit, BatchNo = "L1" });
            // The BarBarcode row shares the BdBarcode's id. It supplies the source bill
            // (SourceBillNo) and the box number (ExtStr01) that the row shows.
            data.AddRange(new BarBarcode { Id = id, Barcode = code, DeliveryNo = no, SourceBillNo = "PO-Q1", ExtStr01 = "BOX1", Qty = 8 });
            // Both barcodes get a delivery line under the fixed header id 1. Being on a delivery
            // line is therefore not what excludes QB2.
            data.AddRange(new ProjDeliveryEntry { Id = 1, EntryId = ProjData.NewId(), BarcodeId = id, Qty = 8 });
        }
        var rows = await Items("projSupplierBarcodeQuery/page", new { page = 1, pageSize = 10, supplierNumber = "SUPQ", isComfirmed = false });
        Assert.Equal("QB1:RMQ1:PO-Q1:BOX1", string.Join(",", rows.Select(u => $"{u["barcode"]}:{u["materialNumber"]}:{u["srcBillNo"]}:{u["boxNo"]}")));
    }

    [Fact]
    public async Task MaterialLocation2D1ListsTheLinesOfIngredientTransfersWithTheirWorkOrder()
    {
        var (unit, m, p, wh) = Basics("L1");
        // The workGroup filter is matched against this notice's WorkGroup. The transfers reach the
        // notice through SrcBillId.
        var notice = data.Add(new StkOutNotice { BillNo = "CK-L1", BillType = "SCYLQD", WorkBillNo = "MO-L1", ProductMaterialId = p, WarehouseId = wh, WorkGroup = "A班" });
        // Type SCYLQDDBD is the kind listed. The fixed CreateTime is checked in the row's
        // "yyyy-MM-dd HH:mm:ss" form.
        var t1 = data.Add(new StkTransfer { BillNo = "DB-L1", BillType = "SCYLQDDBD", Bin2D1 = "BIN-7", WarehouseId = wh, CreateTime = new DateTime(2026, 3, 1, 9, 30, 0) });
        // Type QTDB points at the same notice but is left out of the report.
        var t2 = data.Add(new StkTransfer { BillNo = "DB-L2", BillType = "QTDB", WarehouseId = wh });
        data.AddRange(new StkTransferEntry { Id = t1, EntryId = ProjData.NewId(), Seq = 1, MaterialId = m, UnitId = unit, Qty = 6, SrcBillId = notice },
            new StkTransferEntry { Id = t2, EntryId = ProjData.NewId(), Seq = 1, MaterialId = m, UnitId = unit, Qty = 1, SrcBillId = notice });
        var rows = await Items("proj2D1MaterialLocationReport/page", new { page = 1, pageSize = 10, workGroup = new[] { "A班" } });
        Assert.Equal("DB-L1:BIN-7:MO-L1:PML1:6:2026-03-01 09:30:00", string.Join(",", rows.Select(u => $"{u["bill"]}:{u["bin2D1"]}:{u["workBillNo"]}:{u["productMaterialNumber"]}:{(decimal)u["qty"]:0}:{u["createTime"]}")));
    }

    private const long Tenant = 1300000000001; // the signed-in user's tenant, which the entity pages keep to

    [Fact]
    public async Task EntityPagedReportsMapTheirRows()
    {
        var (unit, m, p, wh) = Basics("H1");
        // TenantId is set because these entity pages only return rows of the signed-in user's
        // tenant.
        var notice = data.Add(new StkOutNotice { BillNo = "CK-H1", BillType = "SCYLQD", WorkBillNo = "MO-H1", WarehouseId = wh, TenantId = Tenant });
        // Both pages must list the header even before it has any lines.
        foreach (var route in new[] { "projHandoverReport/page", "projUnfulfilledReport/page" })
            Assert.Contains(await Items(route, new { page = 1, pageSize = 50 }), u => (string)u["workBillNo"] == "MO-H1");
        // Lines for RMH1 (qty 5) and PMH1 (qty 6). The material filter below must keep only the
        // first.
        data.AddRange(new StkOutNoticeEntry { Id = notice, EntryId = ProjData.NewId(), Seq = 1, MaterialId = m, UnitId = unit, Qty = 5 },
            new StkOutNoticeEntry { Id = notice, EntryId = ProjData.NewId(), Seq = 2, MaterialId = p, UnitId = unit, Qty = 6 });
        var line = Assert.Single(await Items("projUnfulfilledReport/page", new { page = 1, pageSize = 50, materialNumber = "RMH1" })); // the page filters and shows the lines
        Assert.Equal("MO-H1:RMH1:5", $"{line["workBillNo"]}:{line["materialNumber"]}:{(decimal)line["qty"]:0}");
        var loc = data.Add(new BdWhLoc { Number = "LH1", Name = "位", WarehouseId = wh });
        // SL1 has a location and an expiry date. SL2 is for PMH1 and falls outside the RMH1
        // filter.
        data.Add(new BdBarcode { Barcode = "SL1", MaterialId = m, Qty = 3, UnitId = unit, WhLocId = loc, ExpiryDate = new DateTime(2027, 1, 1), TenantId = Tenant });
        data.Add(new BdBarcode { Barcode = "SL2", MaterialId = p, Qty = 4, UnitId = unit, TenantId = Tenant });
        var row = Assert.Single(await Items("projShelfLifeMaterialsReport/page", new { page = 1, pageSize = 50, materialNumber = "RMH1" }));
        // The expected days left is recomputed the same way, from 2027-01-01 minus now. num is the
        // row's position, 1. Only the first 10 characters of expiryDate, the date part, are
        // compared.
        Assert.Equal($"RMH1:LH1:2027-01-01:3:1:{(new DateTime(2027, 1, 1) - DateTime.Now).Days}", // with its row number and days left
            $"{row["materialNumber"]}:{row["whLocNumber"]}:{((string)row["expiryDate"])[..10]}:{(decimal)row["qty"]:0}:{row["num"]}:{row["dayNum"]}");
    }

    [Fact]
    public async Task ProductInventory2D1SumsTheBarcodesOfOneMaterialAndBatch()
    {
        var (unit, m, m2, _) = Basics("P1");
        // PI-1 and PI-2 share material and batch, so they sum to 3 + 4 = 7. PI-3 is another
        // material and stays a row of 1, even with the same batch B1.
        data.Add(new BdBarcode { Barcode = "PI-1", MaterialId = m, BatchNo = "B1", Qty = 3, UnitId = unit });
        data.Add(new BdBarcode { Barcode = "PI-2", MaterialId = m, BatchNo = "B1", Qty = 4, UnitId = unit });
        data.Add(new BdBarcode { Barcode = "PI-3", MaterialId = m2, BatchNo = "B1", Qty = 1, UnitId = unit });
        // The "PI-" filter is shared by the three barcodes seeded here.
        var rows = await Items("proj2D1ProductInventoryReport/page", new { page = 1, pageSize = 10, number = "PI-" });
        Assert.Equal(["1", "7"], rows.Select(u => $"{(decimal)u["qty"]:0}").Order());
    }

    [Fact]
    public async Task InventorySupplier1D1SumsTheStockBarcodesOfThe1D1AreaBySupplier()
    {
        var (unit, m, _, wh) = Basics("D1");
        var supplier = data.Add(new BdSupplier { Number = "SUPD", Name = "供应商D" });
        // Only an area whose EsNumber is 1D1 is counted. AD2 (2D1) sits in the same warehouse.
        var area = data.Add(new BdWhArea { Number = "AD1", Name = "一期", EsNumber = "1D1", WarehouseId = wh });
        var other = data.Add(new BdWhArea { Number = "AD2", Name = "二期", EsNumber = "2D1", WarehouseId = wh });
        // Barcodes SD2 and SD5 in 一期 sum to 7. SD9 lies in the 2D1 area and must be excluded.
        foreach (var (a, qty) in new[] { (area, 2m), (area, 5m), (other, 9m) })
            data.Add(new BdBarcode { Barcode = "SD" + qty, MaterialId = m, SupplierId = supplier, WarehouseId = wh, WhAreaId = a, BatchNo = "B1", Qty = qty, UnitId = unit, Status = BdBarcodeStatus.Stock });
        var rows = await Items("proj1D1InventorySupplierReport/page", new { page = 1, pageSize = 10, supplierNumber = "SUPD" });
        Assert.Equal("SUPD:RMD1:一期:7", string.Join(",", rows.Select(u => $"{u["supplierNumber"]}:{u["materialNumber"]}:{u["whAreaName"]}:{(decimal)u["qty"]:0}")));
    }

    [Fact]
    public async Task ShortageMaterialsNewListsOpenOutTaskLinesUnderTheWorkOrderElseTheSourceBill()
    {
        var (unit, m, _, wh) = Basics("N1");
        // Open out task with a work order, so its row shows MO-N1.
        var open = data.Add(new StkTask { BillNo = "RW-N1", TaskType = StkTaskType.Out, SrcBillNo = "CK-N1", WorkBillNo = "MO-N1", WarehouseId = wh });
        // Without a work order, the row falls back to the source bill CK-N2.
        var plain = data.Add(new StkTask { BillNo = "RW-N2", TaskType = StkTaskType.Out, SrcBillNo = "CK-N2", WarehouseId = wh });
        // A finished task is excluded, though its line is short too.
        var done = data.Add(new StkTask { BillNo = "RW-N3", TaskType = StkTaskType.Out, SrcBillNo = "CK-N3", WarehouseId = wh, Status = StkTaskStatus.Finished });
        // Each line has 5 to do with 2 done, so 3 are still outstanding on every task.
        foreach (var task in new[] { open, plain, done })
            data.AddRange(new StkTaskEntry { Id = task, EntryId = ProjData.NewId(), Seq = 1, MaterialId = m, UnitId = unit, Qty = 5, ExecQty = 2 });
        var rows = await Items("projShortageMaterialsNewReport/page", new { page = 1, pageSize = 10, materialNumber = "RMN1" });
        Assert.Equal(["CK-N2", "MO-N1"], rows.Select(u => (string)u["sourceBillNo"]).Order());
    }

    [Fact]
    public async Task LackMaterialListsAllocatedIngredientLinesStillShortOfAllocation()
    {
        var (unit, m, m2, wh) = Basics("K1");
        // Both materials are flagged IsAllowAllocate after Basics has inserted them, since Basics
        // leaves the flag unset.
        data.Db.Updateable<BdMaterial>().SetColumns(u => u.IsAllowAllocate == true).Where(u => u.Id == m || u.Id == m2).ExecuteCommand();
        var notice = data.Add(new StkOutNotice { BillNo = "CK-K1", BillType = "WWYLQD", WorkBillNo = "MO-K1", WarehouseId = wh, AllocateStatus = StkOutNoticeAllocateStatus.部分分配 });
        // RMK1 has 3 of 8 allocated and is short. RMK2 has 8 of 8 and drops out.
        data.AddRange(new StkOutNoticeEntry { Id = notice, EntryId = ProjData.NewId(), Seq = 1, MaterialId = m, UnitId = unit, Qty = 8, AllocateQty = 3 },
            new StkOutNoticeEntry { Id = notice, EntryId = ProjData.NewId(), Seq = 2, MaterialId = m2, UnitId = unit, Qty = 8, AllocateQty = 8 });
        var rows = await Items("projLackMaterialReport/page", new { page = 1, pageSize = 10, billNo = "CK-K1" });
        // qty is the line quantity 8 and allocateQty the 3 already allocated.
        Assert.Equal("RMK1:8:3:MO-K1", string.Join(",", rows.Select(u => $"{u["materialNumber"]}:{(decimal)u["qty"]:0}:{(decimal)u["allocateQty"]:0}:{u["workBillNo"]}")));
    }

    [Fact]
    public async Task AheadOutLogFiltersByTheMaterialOfTheLog()
    {
        var (_, m, m2, _) = Basics("A1");
        // Only this log's material matches RMA1. The second log, for RMA2, must not show.
        data.Add(new ProjAheadOutLog { WorkBillNo = "MO-A1", OverWorkBillNo = "MO-A0", MaterialId = m });
        data.Add(new ProjAheadOutLog { WorkBillNo = "MO-A2", MaterialId = m2 });
        var rows = await Items("projAheadOutLog/page", new { page = 1, pageSize = 10, materialNumber = "RMA1" });
        Assert.Equal("MO-A1:MO-A0", string.Join(",", rows.Select(u => $"{u["workBillNo"]}:{u["overWorkBillNo"]}")));
    }

    [Fact]
    public async Task WorkloadCountsTheWarehouseStaffsBarcodeOperationsByKind()
    {
        var (unit, m, m2, _) = Basics("W1");
        // Only 库管甲 contains the "甲" the report is filtered on. 质检乙's logs are there to be
        // excluded.
        var user = data.Add(new SysUser { Account = "CK01", RealName = "库管甲" });
        var other = data.Add(new SysUser { Account = "QC01", RealName = "质检乙" });
        // Builds one barcode log by a user for a bill type, material and bill line. The workload
        // is counted from these fields.
        BdBarcodeLog Log(long by, string name, string type, long material, long entry) =>
            new() { Id = ProjData.NewId(), CreateUserId = by, CreateUserName = name, RelBillType = type, MaterialId = material, RelBillEntryId = entry, UnitId = unit, Barcode = "WB" };
        data.AddRange(Log(user, "库管甲", "CGSH", m, 1), Log(user, "库管甲", "CGSH", m, 1), Log(user, "库管甲", "CGSH", m2, 2), Log(user, "库管甲", "SCYLQDDBD", m, 3),
            Log(user, "库管甲", "XX", m, 4), Log(other, "质检乙", "CGSH", m, 5));
        var rows = await Items("projWorkloadAnalysisReport/page", new { page = 1, pageSize = 10, userName = "甲" });
        Assert.Equal("库管甲:SH2:FLDB1:3:4", string.Join(",", rows.Select(u => $"{u["userName"]}:SH{u["sh"]}:FLDB{u["fldb"]}:{(decimal)u["sumWorkQty"]:0}:{(decimal)u["sum"]:0}")));
    }

    [Fact]
    public async Task WorkloadExportHoldsTheRowsWhicheverPageIsShown()
    {
        var user = data.Add(new SysUser { Account = "CK02", RealName = "库管丙" });
        // A single matching log, while the export below asks for page 2.
        data.Add(new BdBarcodeLog { CreateUserId = user, CreateUserName = "库管丙", RelBillType = "CGSH", MaterialId = 1, RelBillEntryId = 1, Barcode = "WE" });
        // The raw client is used because the reply is an Excel file. Page 2 of 10-row pages would
        // be empty if paging were applied.
        var response = await app.Client.PostAsync("/api/projWorkloadAnalysisReport/export", System.Net.Http.Json.JsonContent.Create(new { page = 2, pageSize = 10, userName = "丙" }));
        using var package = new OfficeOpenXml.ExcelPackage(new MemoryStream(await response.Content.ReadAsByteArrayAsync()));
        // EPPlus cells are 1-based. The first worksheet's cell at row 2, column 1 must hold the
        // user's name.
        Assert.Equal("库管丙", package.Workbook.Worksheets.First().Cells[2, 1].Text);
    }

    [Fact]
    public async Task PackagesPageTheirCustomerAndExportWithTheirBarcodes()
    {
        // Only p1 has customer HQ. It also has the material, bill and serial that the three-in-one
        // filters match.
        var p1 = data.Add(new BarPackage { PackageBarcode = "SN1|A", FCustShortName = "HQ", SerialNumber = "X1", Qty = 2, MaterialNumber = "PKM1", FBillNo = "PKXS1" });
        data.Add(new BarPackage { PackageBarcode = "SN2|B", FCustShortName = "OTHER", Qty = 1, MaterialNumber = "PKM2", FBillNo = "PKXS2" });
        // Both barcodes hang under p1 through ParentPackageId. Only PB1 has the batch PKLOT1 used
        // as a filter below.
        data.AddRange(new BarBarcode { Id = ProjData.NewId(), Barcode = "PB1", ParentPackageId = p1, Ex3 = "SN1|A", MaterialNumber = "M1", UnitName = "PCS", Qty = 1, ProduceDate = DateTime.Today, BatchNo = "PKLOT1" },
            new BarBarcode { Id = ProjData.NewId(), Barcode = "PB2", ParentPackageId = p1, Ex3 = "SN1|A", MaterialNumber = "M1", UnitName = "PCS", Qty = 1, ProduceDate = DateTime.Today });
        // Each of the three package pages must narrow to p1 on custShortName alone.
        foreach (var route in new[] { "projBarPackage/page", "projBarPackage/pageThreeInOne", "projBarPackage/pageAlnedor" })
            Assert.Equal(["SN1|A"], (await Items(route, new { page = 1, pageSize = 10, custShortName = "HQ" })).Select(u => (string)u["packageBarcode"]));
        // the three-in-one page narrows by the package's material, bill and customer, and by the batch of its barcodes
        foreach (var filter in new object[] { new { page = 1, pageSize = 10, materialNumber = "PKM1" }, new { page = 1, pageSize = 10, fBillNo = "PKXS1" },
                     new { page = 1, pageSize = 10, fCustShortName = "HQ" }, new { page = 1, pageSize = 10, batchNo = "PKLOT1" } })
            Assert.Equal(["SN1|A"], (await Items("projBarPackage/pageThreeInOne", filter)).Select(u => (string)u["packageBarcode"]));
        // The child barcodes come back as a bare array in Result, not as paged items.
        var subs = await app.GetAsync("projBarPackage/getFirSubPackages", new { id = p1 });
        Assert.Equal(["PB1", "PB2"], subs.Result.AsArray().Select(u => (string)u["barcode"]).Order());
        // Both exports are posted with p1's id and must answer with a success status and the xlsx
        // media type.
        foreach (var (route, body) in new (string, object)[] { ("projBarPackage/alnedorExport", new { ids = new[] { p1 } }), ("projBarPackage/threeInOneExport", new { ids = new[] { p1 } }) })
        {
            var response = await app.Client.PostAsync("/api/" + route, System.Net.Http.Json.JsonContent.Create(body));
            // The response body is put into the failure message so a failing export shows its
            // server error.
            Assert.True(response.IsSuccessStatusCode, route + ": " + await response.Content.ReadAsStringAsync());
            Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", response.Content.Headers.ContentType?.MediaType);
        }
    }

    [Fact]
    public async Task InventoryComparisonBringsTheStockMissingHereInAndTakesTheSurplusOutByAdjustments()
    {
        var (unit, m, _, wh) = Basics("Z1");
        var owner = data.Add(new BdOwner { Number = "OZ1", Name = "货主" });
        var area = data.Add(new BdWhArea { Number = "AZ1", Name = "区", WarehouseId = wh });
        var loc = data.Add(new BdWhLoc { Number = "LZ1", Name = "位", WarehouseId = wh, WhAreaId = area });
        // The in-direction adjustment type the first call is expected to pick.
        data.Add(new StkBillType { EntityName = "StkAdjustment", Number = "KCTZRK", Name = "调整入库" });
        // Sets up the bill-number rule for StkAdjustment so the created bill can be numbered.
        await data.Rule("StkAdjustment_BillNo", "StkAdjustment", "TZ");
        // A qty of −3 means the stock is missing here, so the report books 3 in at this location.
        var r = await app.PostAsync("projInventoryComparisonReport/createStkAdjustment", new { list = new[] { new { warehouseId = wh, materialId = m, whAreaId = area, whLocId = loc, unitId = unit, ownerId = owner, qty = -3 } } });
        Assert.Equal("生成成功", (string)r.Result);
        // No stock existed before, so the location now totals 3.
        Assert.Equal(3, data.Db.Queryable<StkInventory>().Where(u => u.MaterialId == m && u.WhLocId == loc).Sum(u => u.Qty));
        // Single holds because this is the only adjustment in this warehouse so far.
        Assert.Equal("KCTZRK", data.Db.Queryable<StkAdjustment>().Single(u => u.WarehouseId == wh).BillType);
        // a surplus line given only its location code takes the surplus out of that location
        var outType = data.Add(new StkBillType { EntityName = "StkAdjustment", Number = "KCTZCK", Name = "调整出库" });
        // The extension settings are read once before they are saved.
        Assert.True((await app.GetAsync("stkBillTypeExt/getExtStkAdjustment", new { id = outType })).Ok);
        // Direction 1 marks this type as the out direction for the second call.
        Assert.True((await app.PostAsync("stkBillTypeExt/save", new { id = outType, settingJson = "{\"Direction\":1}" })).Ok);
        // Here whLocId is 0, so the location is found by its code LZ1, and a qty of +2 means a
        // surplus to take out.
        r = await app.PostAsync("projInventoryComparisonReport/createStkAdjustment", new { list = new[] { new { warehouseId = wh, materialId = m, whAreaId = area, whLocId = 0L, whLocNo = "LZ1", unitId = unit, ownerId = owner, qty = 2 } } });
        Assert.Equal("生成成功", (string)r.Result);
        // 3 − 2 = 1 remains at LZ1.
        Assert.Equal(1, data.Db.Queryable<StkInventory>().Where(u => u.MaterialId == m && u.WhLocId == loc).Sum(u => u.Qty));
    }
}
