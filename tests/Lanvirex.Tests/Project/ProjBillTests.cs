/*
 * Drives the project bill endpoints through the shared AppFactory client and checks both the
 * returned envelopes and the rows left in the store. ProjData writes fixtures straight into the
 * database. It also creates the code rules that bill numbers such as SH…, XH… and TZ001 are drawn
 * from, so those rules must exist before the bills are posted. The helpers turn batch results into
 * "True:…"/"False:…" strings, post and unwrap new ids, and build box-code parse details. xUnit's
 * IClassFixture gives every test in the class the same AppFactory, so rows written by one test
 * stay visible to the others, and counts must tolerate that.
 */
using System.Text.Json.Nodes;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Project;

/// <summary>The project bills: box-code parse rules, deliveries, stock cycles, special cases, material types, QC first checks, user orgs.</summary>
public class ProjBillTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// Built on the same app, so rows inserted here land in the store that the endpoints read.
    /// </summary>
    private readonly ProjData data = new(app);

    /// <summary>
    /// Batch endpoints such as audit, unAudit, cancel and unFinish return one result per id. Each
    /// result becomes "True:message" or "False:message", so a test can check the outcome with
    /// StartsWith or match the whole text.
    /// </summary>
    private static string[] Messages(Envelope r) => r.Result.AsArray().Select(u => (bool)u["isSuccess"] + ":" + (string)u["message"]).ToArray();

    /// <summary>
    /// Add endpoints return the new row's id. A failed call stops the test with the envelope text,
    /// so later steps never run against a missing id.
    /// </summary>
    private async Task<long> Post(string route, object body)
    {
        var r = await app.PostAsync(route, body);
        Assert.True(r.Ok, r.ToString());
        return (long)r.Result;
    }

    /// <summary>
    /// The box argument picks the box (0 outer, 1 inner) and field picks the value (0 customer
    /// material number, 1 quantity). Method 0 takes the 1-based segment seg after splitting on sep.
    /// Method 1 takes the 1-based inclusive span start..end. In the test below, unit 1 yields the
    /// unit name K and unit 0 yields PCS.
    /// </summary>
    private static object Detail(int box, int field, int method, string sep = null, int seg = 0, int start = 0, int end = 0, int unit = 0) =>
        new { boxCodeType = box, fieldName = field, boxCodeSource = 1, parseMethod = method, separator = sep, segmentNumber = seg, startPosition = start, endPosition = end, quantityUnit = unit };

    [Fact]
    public async Task BoxCodeRuleParsesOuterBySeparatorAndInnerByPosition()
    {
        // Outer "CM001|120|X" split on "|" gives segment 1 = CM001 and segment 2 = 120 (unit K).
        // Inner "ABCM00250" gives positions 3–7 = CM002 and positions 8–9 = 50 (unit PCS).
        var id = await Post("projBoxCodeParseRule/add", new { number = "R1", name = "r", outerBoxCode = "CM001|120|X", innerBoxCode = "ABCM00250",
            details = new[] { Detail(0, 0, 0, "|", 1), Detail(0, 1, 0, "|", 2, unit: 1), Detail(1, 0, 1, start: 3, end: 7), Detail(1, 1, 1, start: 8, end: 9) } });
        // With no code in the request, the sample codes stored on the rule are parsed, which
        // yields the two boxes traced above.
        var r = await app.PostAsync("projBoxCodeParseRule/explanationBoxCodeRuleId", new { id });
        Assert.Equal("CM001:120:K CM002:50:PCS", $"{r.Result["outBox"]["customMaterialNumber"]}:{(decimal)r.Result["outBox"]["qty"]:0}:{r.Result["outBox"]["unitName"]} " +
            $"{r.Result["innerBox"]["customMaterialNumber"]}:{(decimal)r.Result["innerBox"]["qty"]:0}:{r.Result["innerBox"]["unitName"]}");
        // asking for the inner box only parses the inner details
        r = await app.PostAsync("projBoxCodeParseRule/explanationBoxCodeRuleId", new { id, code = "XXMAT0912", boxCodeType = 1 });
        // With boxCodeType 1 only the inner details run, so outBox stays null. Positions 3–7 of
        // "XXMAT0912" give MAT09.
        Assert.True(r.Ok, r.ToString());
        Assert.Null(r.Result["outBox"]);
        Assert.Equal("MAT09", (string)r.Result["innerBox"]["customMaterialNumber"]);
        // "AB" holds no "|", so it has one segment, while the first outer detail asks for segment
        // 2. The error names both counts and the separator.
        Assert.Equal("分段位只有[1], 但段数为[2], 分隔符为[|]", (await app.PostAsync("projBoxCodeParseRule/explanationBoxCodeRuleId", new { id, code = "AB", boxCodeType = 0 })).Message);
        // "C9|0" parses, but its quantity segment is 0, and the outer box refuses a zero quantity.
        Assert.Equal("外箱: 数量解释为0", (await app.PostAsync("projBoxCodeParseRule/explanationBoxCodeRuleId", new { id, code = "C9|0", boxCodeType = 0 })).Message);
        // "ABCD" is 4 characters long, shorter than the inner detail's end position of 7.
        Assert.Equal("截止位为[7], 但解释条码长度为[4]", (await app.PostAsync("projBoxCodeParseRule/explanationBoxCodeRuleId", new { id, code = "ABCD", boxCodeType = 1 })).Message);
        // The rule travels inline, with no id. Segments 2 and 3 of "A-B7-4" give B7 and 4. With no
        // inner details, the inner half of the text keeps empty values.
        var text = await app.PostAsync("projBoxCodeParseRule/explanationBoxCodeToStr", new { rule = new { details = new[] { Detail(0, 0, 0, "-", 2), Detail(0, 1, 0, "-", 3) } }, code = "A-B7-4" });
        Assert.Equal("外箱箱码: 客户物料编码: B7 数量: 4;内箱箱码: 客户物料编码:  数量: ;", (string)text.Result);
        // No rule has id 5, so the lookup fails with the not-found message.
        Assert.Equal("没有找到客户箱码解析配置", (await app.PostAsync("projBoxCodeParseRule/explanationBoxCodeRuleId", new { id = 5 })).Message);
    }

    [Fact]
    public async Task BoxCodeScriptRuleRunsTheStoredScript()
    {
        // The script must name the result types by their full namespace to construct them.
        const string dto = "Lanvirex.Application.Proj.BoxCodeParseRule.Dto.";
        // The stored script splits Code on '-', takes part 0 as the material number and parses
        // part 1 as the quantity.
        var id = await Post("projBoxCodeParseRule/add", new { number = "S1", name = "s", isScript = true,
            script = $"var p = Code.Split('-'); Result = new {dto}ProjBoxCodeParseRuleExplanation {{ OutBox = new {dto}ProjBoxCodeParseRuleBox {{ CustomMaterialNumber = p[0], Qty = decimal.Parse(p[1]) }} }};" });
        // the script of the request is not run: the stored one is
        var r = await app.PostAsync("projBoxCodeParseRule/explanationBoxCode", new { code = "MAT7-33", rule = new { id, isScript = true, script = "Result = null;" } });
        // "MAT7-33" passes through the stored script and gives MAT7 and 33. The request's "Result
        // = null" script would have left no outBox.
        Assert.True(r.Ok, r.ToString());
        Assert.Equal("MAT7:33", $"{r.Result["outBox"]["customMaterialNumber"]}:{(decimal)r.Result["outBox"]["qty"]:0}");
    }

    [Fact]
    public async Task DeliveryMarkSendMakesABillAddsToItAndRefusesRepeats()
    {
        // The delivery bill numbers come from this rule: prefix SH and a 3-digit serial.
        await data.Rule("ProjDelivery_BillNo", "ProjDelivery", "SH");
        var b = new[] { data.Barcode("D001"), data.Barcode("D002"), data.Barcode("D003", qty: 5) };
        data.AddRange(b);
        // Id 1 matches no barcode, so there is nothing to mark.
        Assert.Equal("没有需要处理的条码", (await app.PostAsync("projDelivery/markSend", new { ids = new[] { 1 } })).Message);
        // Without a deliveryId, the two barcodes are put on one new bill.
        Assert.Equal("处理成功", (string)(await app.PostAsync("projDelivery/markSend", new { ids = new[] { b[0].Id, b[1].Id }, deliveryType = "A", arriveDate = "2026-12-20" })).Result);
        // Only two barcodes are on a bill at this point. The first item's id is used below as the
        // bill id.
        var page = await app.PostAsync("projDelivery/page", new { page = 1, pageSize = 10, billNo = "D00" });
        Assert.Equal(2, (int)page.Result["total"]);
        var id = (long)page.Result["items"][0]["id"];
        // A barcode already on a bill cannot be marked a second time.
        Assert.Equal("条码已生成送货单，不允许重复生成", (await app.PostAsync("projDelivery/markSend", new { ids = new[] { b[0].Id } })).Message);
        // Passing deliveryId appends D003 to the existing bill instead of opening a new one.
        Assert.True((await app.PostAsync("projDelivery/markSend", new { ids = new[] { b[2].Id }, deliveryId = id })).Ok);

        // Entries hold one row per barcode, which gives 3. The source-bill lines are merged per
        // source bill: PO1 adds 10 + 10 + 5 = 25.
        var bill = (await app.GetAsync("projDelivery/get", new { id })).Result;
        Assert.Equal(3, bill["entries"].AsArray().Count);
        Assert.Equal("PO1:25", string.Join(",", bill["esBillEntries"].AsArray().Select(u => $"{u["sourceBillNo"]}:{(decimal)u["qty"]:0}")));
        // Every marked barcode is stamped with the bill's number.
        Assert.Equal(3, data.Db.Queryable<BarBarcode>().Count(u => u.DeliveryNo == (string)bill["billNo"]));
        Assert.Single((await app.PostAsync("projDelivery/lookupQuery", new { page = 1, pageSize = 10, functionType = "PC" })).Result["items"].AsArray());

        // a bill with a confirmed barcode stays audited
        Assert.StartsWith("True", Messages(await app.PostAsync("projDelivery/audit", new { ids = new[] { id } }))[0]);
        // Entries are keyed by the bill id, so this flags only the entry of barcode D001 as
        // confirmed.
        data.Db.Updateable<ProjDeliveryEntry>().SetColumns(u => u.IsCompleteConfirm == true).Where(u => u.Id == id && u.BarcodeId == b[0].Id).ExecuteCommand();
        // A single confirmed entry is enough to block unAudit.
        Assert.Equal("False:部分条码已复核，不允许反审核", Messages(await app.PostAsync("projDelivery/unAudit", new { ids = new[] { id } }))[0]);
        // Clearing the flag on every entry of the bill lets the unAudit below go through.
        data.Db.Updateable<ProjDeliveryEntry>().SetColumns(u => u.IsCompleteConfirm == false).Where(u => u.Id == id).ExecuteCommand();
        Assert.StartsWith("True", Messages(await app.PostAsync("projDelivery/unAudit", new { ids = new[] { id } }))[0]);
        Assert.StartsWith("True", Messages(await app.PostAsync("projDelivery/cancel", new { ids = new[] { id } }))[0]);
        // Cancelling keeps the bill number on all three barcodes and moves them to the
        // BarcodeStatus.作废 status.
        Assert.Equal(3, data.Db.Queryable<BarBarcode>().Count(u => u.DeliveryNo == (string)bill["billNo"] && u.Status == BarcodeStatus.作废));
    }

    [Fact]
    public async Task StockCycleFinishAdjustsTheStockByLossAndGainAndThenRefusesUnFinish()
    {
        // Cycle bills number from XH. The adjustment bills the finish creates number from TZ,
        // which gives TZ001 and TZ002.
        await data.Rule("ProjStockCycle_BillNo", "ProjStockCycle", "XH");
        await data.Rule("StkAdjustment_BillNo", "StkAdjustment", "TZ");
        // The two adjustment bill types, KCPY and KCPK, are the types of the gain and loss
        // adjustments asserted below.
        data.Add(new StkBillType { EntityName = "StkAdjustment", Number = "KCPY", Name = "盘盈" });
        data.Add(new StkBillType { EntityName = "StkAdjustment", Number = "KCPK", Name = "盘亏" });
        var unit = data.Add(new BdUnit { Number = "PCS", Name = "个" });
        var owner = data.Add(new BdOwner { Number = "O1", Name = "货主" });
        // GrossWeight 2 makes each adjustment entry weigh twice its quantity: -2 gives -4 and 4
        // gives 8.
        var material = data.Add(new BdMaterial { Number = "SC-M1", Name = "螺丝", StdPackingQty = 1, GrossWeight = 2, PackingVolume = 1 });
        // Creates a warehouse, an area inside it and a location inside that area, and returns the
        // location id.
        long Loc(string n, out long wh, out long area)
        {
            wh = data.Add(new BdWarehouse { Number = "W" + n, Name = "仓" + n });
            area = data.Add(new BdWhArea { Number = "A" + n, Name = "区" + n, WarehouseId = wh });
            return data.Add(new BdWhLoc { Number = "L" + n, Name = "位" + n, WarehouseId = wh, WhAreaId = area });
        }
        var loc1 = Loc("1", out var wh1, out var area1);
        var loc2 = Loc("2", out var wh2, out var area2);
        // loc3 shares warehouse 1 and area 1 with loc1. Only loc3 starts with stock: 6.
        var loc3 = data.Add(new BdWhLoc { Number = "L3", Name = "位3", WarehouseId = wh1, WhAreaId = area1 });
        data.AddRange(new StkInventory { Id = ProjData.NewId(), MaterialId = material, WarehouseId = wh1, WhAreaId = area1, WhLocId = loc3, OwnerId = owner, UnitId = unit, Qty = 6, AvailableQty = 6 });
        // Gain and loss are derived from the two quantities, and at most one of them is non-zero.
        // For example, acct 5 and count 9 give gain 4 and loss 0.
        Task<long> Cycle(long loc, long wh, long area, decimal acct, decimal count) => Post("projStockCycle/add", new { materialId = material, warehouseId = wh, whAreaId = area, whLocId = loc,
            ownerId = owner, unitId = unit, acctQty = acct, countQty = count, gainQty = Math.Max(0, count - acct), lossQty = Math.Max(0, acct - count) });
        // The four cycles are: loc1 5→9 (gain 4), loc3 6→4 (loss 2), loc1 3→3 (no difference), and
        // loc2 in warehouse 2 1→2 (gain 1).
        var ids = new[] { await Cycle(loc1, wh1, area1, 5, 9), await Cycle(loc3, wh1, area1, 6, 4), await Cycle(loc1, wh1, area1, 3, 3), await Cycle(loc2, wh2, area2, 1, 2) };

        // Finish is refused before audit, and the message carries code ProjStockCycle1001.
        Assert.Contains("ProjStockCycle1001", (await app.PostAsync("projStockCycle/finish", new { ids = ids[..1] })).Message);
        Assert.All(Messages(await app.PostAsync("projStockCycle/audit", new { ids })), u => Assert.StartsWith("True", u));
        // The only difference from the successful finish below is ids[3], the one cycle in the
        // second warehouse.
        Assert.Contains("ProjStockCycle1002", (await app.PostAsync("projStockCycle/finish", new { ids })).Message);
        // Only cycles whose counted quantity differs from the book quantity are listed, so ids[2]
        // (3→3) is missing.
        Assert.Equal([ids[0], ids[1], ids[3]], (await app.PostAsync("projStockCycle/getDiffQty", new { ids })).Result.AsArray().Select(u => (long)u["id"]));
        // A cycle that has not been finished cannot be unfinished. The message carries code 1003.
        Assert.Contains("ProjStockCycle1003", Messages(await app.PostAsync("projStockCycle/unFinish", new { ids = ids[..1] }))[0]);

        var finish = await app.PostAsync("projStockCycle/finish", new { ids = ids[..3] });
        Assert.True(finish.Ok, finish.ToString());
        // The loss adjustment is created first and takes TZ001. The gain adjustment takes TZ002.
        Assert.EndsWith("盘点结束成功, 生成盘亏库存调整单：TZ001, 生成盘盈库存调整单：TZ002", (string)finish.Result);
        var adjustments = data.Db.Queryable<StkAdjustment>().Includes(u => u.Entries).OrderBy(u => u.BillNo).ToList();
        // Ordered by bill number, TZ001 is the loss adjustment (KCPK) and TZ002 the gain
        // adjustment (KCPY). Each holds a single entry, because ids[2] has no difference.
        Assert.Equal(["KCPK:-2:-4", "KCPY:4:8"], adjustments.Select(a => $"{a.BillType}:{a.Entries.Single().Qty:0}:{a.Entries.Single().GrossWeight:0}"));
        // Stock at loc3 goes from 6 to 6 − 2 = 4. loc1 had no stock and gains 4.
        Assert.Equal("4 4", $"{data.Db.Queryable<StkInventory>().Where(u => u.WhLocId == loc3).Sum(u => u.Qty):0} {data.Db.Queryable<StkInventory>().Where(u => u.WhLocId == loc1).Sum(u => u.Qty):0}");
        // ids[0] took part in an adjustment, and its unFinish is refused with code 1004. ids[2]
        // made no adjustment and can be unfinished.
        Assert.Contains("ProjStockCycle1004", Messages(await app.PostAsync("projStockCycle/unFinish", new { ids = ids[..1] }))[0]);
        Assert.StartsWith("True", Messages(await app.PostAsync("projStockCycle/unFinish", new { ids = new[] { ids[2] } }))[0]);
    }

    [Fact]
    public async Task SpecialCaseAuditSetsTheMaterialFlagAndUnAuditClearsIt()
    {
        data.Add(new BdMaterial { Number = "SP-1", Name = "a" });
        data.Add(new BdMaterial { Number = "SP-2", Name = "b" });
        // Only SP-1 is an entry on the bill, so SP-2 serves as the untouched control.
        var id = await Post("projSpecialCase/add", new { billNo = "SC1", specialCaseType = 2, projSpecialCaseEntries = new[] { new { materialNumber = "SP-1" } } });
        // Reads a material's IsOverOut flag straight from the store.
        bool OverOut(string n) => data.Db.Queryable<BdMaterial>().First(u => u.Number == n).IsOverOut;
        Assert.StartsWith("True", Messages(await app.PostAsync("projSpecialCase/audit", new { ids = new[] { id } }))[0]);
        Assert.True(OverOut("SP-1"));
        Assert.False(OverOut("SP-2"));
        // The page filter on specialCaseType 2 finds this one bill.
        Assert.Equal(1, (int)(await app.PostAsync("projSpecialCase/page", new { page = 1, pageSize = 10, specialCaseType = 2 })).Result["total"]);
        Assert.StartsWith("True", Messages(await app.PostAsync("projSpecialCase/unAudit", new { ids = new[] { id } }))[0]);
        Assert.False(OverOut("SP-1"));
    }

    [Fact]
    public async Task SpecialCaseWithoutEntriesChangesNoMaterial()
    {
        data.Add(new BdMaterial { Number = "SP-3", Name = "c" });
        // An audit with an empty entry list still succeeds.
        var id = await Post("projSpecialCase/add", new { billNo = "SC2", specialCaseType = 2, projSpecialCaseEntries = new object[0] });
        Assert.StartsWith("True", Messages(await app.PostAsync("projSpecialCase/audit", new { ids = new[] { id } }))[0]);
        Assert.False(data.Db.Queryable<BdMaterial>().First(u => u.Number == "SP-3").IsOverOut);
    }

    [Fact]
    public async Task StockCycleFinishMovesItsBarcodesToTheCountedLocationOfItsOwner()
    {
        await data.Rule("ProjStockCycle_BillNo", "ProjStockCycle", "XH");
        var unit = data.Add(new BdUnit { Number = "PCS9", Name = "个" });
        var owner = data.Add(new BdOwner { Number = "O9", Name = "货主九" });
        var material = data.Add(new BdMaterial { Number = "SC-M9", Name = "垫圈" });
        var wh = data.Add(new BdWarehouse { Number = "W9", Name = "仓9" });
        var area = data.Add(new BdWhArea { Number = "A9", Name = "区9", WarehouseId = wh });
        var loc = data.Add(new BdWhLoc { Number = "L9", Name = "位9", WarehouseId = wh, WhAreaId = area });
        // The barcode starts with no area or location set, so any location it ends with comes from
        // the finish.
        var barcode = data.Add(new BdBarcode { Barcode = "SCB9", MaterialId = material, Qty = 2, UnitId = unit, OwnerId = owner, Status = BdBarcodeStatus.Stock });
        // barcodeEntries ties the barcode to the cycle. Book and counted quantities are equal, so
        // no adjustment is needed.
        var id = await Post("projStockCycle/add", new { materialId = material, warehouseId = wh, whAreaId = area, whLocId = loc, ownerId = owner, unitId = unit, acctQty = 2, countQty = 2,
            barcodeEntries = new[] { new { barcodeId = barcode, materialId = material, qty = 2 } } });
        Assert.StartsWith("True", Messages(await app.PostAsync("projStockCycle/audit", new { ids = new[] { id } }))[0]);
        var finish = await app.PostAsync("projStockCycle/finish", new { ids = new[] { id } });
        Assert.True(finish.Ok, finish.ToString());
        var bar = data.Db.Queryable<BdBarcode>().First(u => u.Id == barcode);
        // After the finish, the barcode carries the cycle's area, location and owner.
        Assert.Equal($"{area}:{loc}:{owner}", $"{bar.WhAreaId}:{bar.WhLocId}:{bar.OwnerId}");
    }

    [Fact]
    public async Task MaterialTypeSubmitSortsMaterialsByTheirShareOfStockLogs()
    {
        // The stock logs below are all recorded in this area.
        var area = data.Add(new BdWhArea { Number = "1D1", Name = "一期", EsNumber = "1D1" });
        var hot = data.Add(new BdMaterial { Number = "MT-A", Name = "常用", StdPrice = 5 });
        var cold = data.Add(new BdMaterial { Number = "MT-B", Name = "少用", StdPrice = 5 });
        // MT-A has three logs and MT-B one, so their shares of the logs are 75% and 25%.
        data.AddRange(new[] { hot, hot, hot, cold }.Select(m => new StkInventoryLog { Id = ProjData.NewId(), MaterialId = m, WhAreaId = area, Qty = 1 }).ToArray());
        // A single class, A, with stockLogRatio 50.
        var id = await Post("projMaterialType/add", new { billNo = "MT1", details = new[] { new { number = "A", name = "A类", stockLogRatio = 50 } } });
        // Submitting is refused until the bill is audited.
        Assert.Equal("单据未审核", (await app.PostAsync("projMaterialType/MaterialTypeSubmit", new { id })).Message);
        Assert.StartsWith("True", Messages(await app.PostAsync("projMaterialType/audit", new { ids = new[] { id } }))[0]);
        var r = await app.PostAsync("projMaterialType/MaterialTypeSubmit", new { id });
        Assert.True(r.Ok, r.ToString());
        var rows = (await app.PostAsync("projMaterialType/queryMaterialsByTypeId", new { id })).Result.AsArray();
        // Of the two materials, only MT-A, with 3 of the 4 logs, is graded A.
        Assert.Equal("MT-A:A", string.Join(",", rows.Select(u => $"{u["treeData"]["number"]}:{u["grade"]}")));
        // Submitting also writes the class name onto the material row itself.
        Assert.Equal("A类", data.Db.Queryable<BdMaterial>().First(u => u.Id == hot).MaterialTypeDetailName);
        Assert.Equal("单据不存在", (await app.PostAsync("projMaterialType/MaterialTypeSubmit", new { id = 1 })).Message);
    }

    [Fact]
    public async Task MaterialTypeDeleteLeavesTheSentFlagOfOtherBarcodes()
    {
        // The barcode is sent and on a delivery, and it has no link to the material type bill.
        var sent = data.Barcode("MTS1");
        sent.IsSend = true;
        sent.DeliveryNo = "SH-MT1";
        data.AddRange(sent);
        var id = await Post("projMaterialType/add", new { billNo = "MT-D1" });
        Assert.StartsWith("True", Messages(await app.PostAsync("projMaterialType/delete", new { ids = new[] { id } }))[0]);
        // Deleting the bill left the barcode's IsSend flag set.
        Assert.True(data.Db.Queryable<BarBarcode>().First(u => u.Barcode == "MTS1").IsSend);
    }

    [Fact]
    public async Task QcFirstCheckPassesOnlyWhenEveryValueMeetsItsTarget()
    {
        // Both lines of QC1 meet their targets, so the save reports code true.
        var ok = await app.PostAsync("projQcScheme/save", new { moBillNo = "MO1", infos = new[] { new { billNo = "QC1", compareSymbol = "3", checkQty = 5, targetValQ = 4 }, new { billNo = "QC1", compareSymbol = "1", checkQty = 2, targetValQ = 2 } } });
        Assert.True((bool)ok.Result["code"], ok.ToString());
        // The single line of QC2, with symbol "4", 5 against 4, does not meet its target.
        var bad = await app.PostAsync("projQcScheme/save", new { moBillNo = "MO1", infos = new[] { new { billNo = "QC2", compareSymbol = "4", checkQty = 5, targetValQ = 4 } } });
        Assert.False((bool)bad.Result["code"]);
        // There is one scheme per order, MO1. After the failing save its status is No.
        Assert.Equal(ProjQcSchemaStatus.No, data.Db.Queryable<ProjQcSchema>().Single(u => u.MoBillNo == "MO1").Status);
        // Entries accumulate across saves on the same order: 2 + 1 = 3.
        Assert.Equal(3, data.Db.Queryable<ProjQcSchemaEntry>().Count());
        // A save without infos is refused.
        Assert.Equal("没有质检数据", (await app.PostAsync("projQcScheme/save", new { moBillNo = "MO1" })).Message);
    }

    [Fact]
    public async Task UserOrgStockKeepsThePositiveOrgIdsOfAUser()
    {
        Assert.True((await app.PostAsync("projUserOrgStock/saveUserOrgStock", new { userId = 7, orgIds = new[] { 11, 0, 12 } })).Ok);
        // The second save replaces the user's set, so 11 from the first save is gone.
        Assert.True((await app.PostAsync("projUserOrgStock/saveUserOrgStock", new { userId = 7, orgIds = new[] { 12, 13 } })).Ok);
        // Sorted before comparing, because the stored order is not asserted.
        Assert.Equal([12L, 13L], (await app.GetAsync("projUserOrgStock/getUserOrgStock", new { userId = 7 })).Result["orgIds"].AsArray().Select(u => (long)u).Order());
    }

    [Fact]
    public async Task PurMrappPageListsTheBillIds()
    {
        var ids = new[] { await Post("projPurMrapp/add", new { billNo = "MR1" }), await Post("projPurMrapp/add", new { billNo = "MR2" }) };
        var page = await app.PostAsync("projPurMrapp/page", new { page = 1, pageSize = 10 });
        // The page lists the bills newest first, the reverse of the order they were added.
        Assert.Equal(ids.Reverse(), page.Result["items"].AsArray().Select(u => (long)u["id"]));
        Assert.StartsWith("True", Messages(await app.PostAsync("projPurMrapp/audit", new { ids = ids[..1] }))[0]);
    }

    [Fact]
    public async Task ProductArchivesAreAddedAndLookedUp()
    {
        foreach (var n in new[] { "PA1", "PA2" }) await Post("projProductArchive/add", new { number = n, name = "档案" + n, moBillNo = "MO1", barcode = n });
        var r = await app.PostAsync("projProductArchive/lookupQuery", new { page = 1, pageSize = 10 });
        Assert.Equal(["PA1", "PA2"], r.Result["items"].AsArray().Select(u => (string)u["number"]).Order());
        // A repeated number is refused with a message that contains "BaseBd".
        Assert.Contains("BaseBd", (await app.PostAsync("projProductArchive/add", new { number = "PA1", name = "重复" })).Message);
    }
}
