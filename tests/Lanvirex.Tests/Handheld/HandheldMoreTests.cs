/*
 * Covers the remaining handheld screens: pallets, three-in-one boxing and unpacking, tool
 * transfer, parts verification, outsourced operations, employee cards, barcode quantity change and
 * ERP stock queries. Each test inserts its rows directly and drives one screen, either through
 * PdaModelClient or through the raw pda/create, pda/selectLookupData, pda/scanBarcode and
 * pda/submit endpoints. It then reads the resulting rows back. ERP data comes from JSON files
 * written to a temporary folder, and K3CloudStore.DataFolder points to that folder. DataFolder is
 * static, so the folder set by the last test stays in place for any later test.
 */
using Admin.NET.Core;
using Kingdee.CDP.WebApi.SDK.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Lanvirex.Core.Enum;
using Lanvirex.Tests.Stock;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>The rest of the handheld: pallets of boxes, three-in-one boxing and its unpacking, tool transfer, ERP stock queries.</summary>
public class HandheldMoreTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// Inserts a top-level package and one child barcode per quantity. The package Qty is the sum
    /// of those quantities, so Box(pda, "PM1", 1, 2) gives a package of 3 holding barcodes of 1 and
    /// 2.
    /// </summary>
    private static BarPackage Box(PdaModelClient pda, string material, params decimal[] qtys)
    {
        var box = pda.Insert(new BarPackage { PackageBarcode = PdaModelClient.Code("C"), ParentPackageId = 0, MaterialNumber = material, Qty = qtys.Sum() });
        foreach (var qty in qtys)
            pda.Insert(new BarBarcode { Barcode = PdaModelClient.Code("B"), MaterialId = material, MaterialNumber = material, Qty = qty, ParentPackageId = box.Id, Status = BarcodeStatus.Init });
        return box;
    }

    /// <summary>
    /// Adds a bill-number rule for the entity only when none exists, because the database is shared
    /// across tests. The single entry is a four-digit serial linked to the rule through Id.
    /// </summary>
    private static void BillNoRule(PdaModelClient pda, string entity)
    {
        if (pda.Db.Queryable<SysCodeRule>().Any(u => u.Number == entity + "_BillNo")) return;
        var rule = pda.Insert(new SysCodeRule { Id = Yitter.IdGenerator.YitIdHelper.NextId(), Number = entity + "_BillNo", Name = entity, EntityName = entity });
        pda.Insert(new SysCodeRuleEntry { Id = rule.Id, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 1, ElementType = ElementType.Serial, Length = 4 });
    }

    [Fact]
    public async Task BoxesOfThePalletMaterialFillThePallet()
    {
        var pda = new PdaModelClient(app, "PalletEx");
        var pallet = pda.Insert(new BarPackage { PackageBarcode = PdaModelClient.Code("P"), ParentPackageId = 0, MaterialNumber = "PM1", Qty = 5000 });
        var (box1, box2, other) = (Box(pda, "PM1", 2), Box(pda, "PM1", 1, 2), Box(pda, "PM2", 1));
        await pda.Open();
        await pda.Scan(pallet.PackageBarcode);
        // A box whose material differs from the pallet's is refused on scan.
        Assert.Contains("与托物料不符", (await pda.Scan(other.PackageBarcode)).Message);
        await pda.Scan(box1.PackageBarcode);
        // With one box scanned, submit is refused because the box count does not equal the
        // pallet's fixed count. With the second box, it goes through.
        Assert.Contains("提交的箱码数不等于托内固定数", (await pda.Submit()).Message);
        await pda.Scan(box2.PackageBarcode);

        var submit = await pda.Submit();
        Assert.True(submit.Ok, submit.ToString());
        var onPallet = pda.Db.Queryable<BarPackage>().Where(r => r.ParentPackageId == pallet.Id).Select(r => r.PackageBarcode).ToList();
        Assert.Equal(new[] { box1.PackageBarcode, box2.PackageBarcode }.Order(), onPallet.Order());
    }

    [Fact]
    public async Task ThreeInOneBoxIsFilledByTheErpBoxQtyThenUnpacked()
    {
        var pda = new PdaModelClient(app, "PackageAlnedor");
        // The code rule is a constant prefix followed by a three-digit serial, so a prefix such as
        // ABCDEF makes the first box ABCDEF001, which the test looks up below.
        var prefix = PdaModelClient.Code("A")[..6];
        var rule = pda.Insert(new SysCodeRule { Id = Yitter.IdGenerator.YitIdHelper.NextId(), Number = prefix, Name = "外箱" + prefix, EntityName = "BarPackage" });
        pda.Insert(new SysCodeRuleEntry { Id = rule.Id, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 1, ElementType = ElementType.Const, ElementValue = prefix });
        pda.Insert(new SysCodeRuleEntry { Id = rule.Id, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 2, ElementType = ElementType.Serial, Length = 3 });
        pda.Insert(new SysReportTemplate { Number = prefix, Name = "一码到底" + prefix, FuncKey = "/proj/ProjAlnedorBarPackage/一码到底/一码到底" });
        var folder = Directory.CreateTempSubdirectory("lanvirex-k3-").FullName;
        // The ERP material row for ALN01 carries the rule name and the template name built from
        // the same prefix, which links the material to the rule and the template inserted above.
        File.WriteAllText(Path.Combine(folder, "BD_MATERIAL.json"), $$"""
            {"PkFieldName":"FMATERIALID","Rows":[{"FMATERIALID":9001,"FNumber":"ALN01","F_asdf_Integer1":3000,"F_asdf_Text_dvn":"外箱{{prefix}}","F_asdf_Text_w5c":"一码到底{{prefix}}","F_asdf_Combo_apv":"0","F_asdf_Combo_qtr1":"0","F_asdf_Combo_qtr2":"0"}]}
            """);
        K3CloudStore.DataFolder = folder;
        BarBarcode Label(string material, decimal qty) => pda.Insert(new BarBarcode { Barcode = PdaModelClient.Code("L"), MaterialId = material, MaterialNumber = material, Qty = qty, Status = BarcodeStatus.Init, Ex3 = "三码" });
        var (b1, b2, other) = (Label("ALN01", 1), Label("ALN01", 2), Label("ALN02", 1));

        await pda.Open();
        await pda.Scan(b1.Barcode);
        Assert.Contains("扫描条码与已扫物料不一致", (await pda.Scan(other.Barcode)).Message);
        // No submit follows: scanning b2 is enough for the box to be created, with Memo set and
        // both labels under it.
        var full = await pda.Scan(b2.Barcode);
        Assert.True(full.Ok, full.ToString());
        var box = pda.Db.Queryable<BarPackage>().First(r => r.PackageBarcode == prefix + "001");
        Assert.Equal("三码合一装箱", box.Memo);
        Assert.Equal(2, pda.Db.Queryable<BarBarcode>().Count(r => r.ParentPackageId == box.Id));

        var un = new PdaModelClient(app, "UnAlnedorPackage");
        await un.Open();
        // A box made with the Box helper rather than by the three-in-one screen is refused with a
        // message that names three-in-one.
        Assert.Contains("三码合一", (await un.Scan(Box(un, "PM1", 1).PackageBarcode)).Message);
        await un.Scan(box.PackageBarcode);
        await un.Field("DelBarcode", $"{b1.Id}");
        var submit = await un.Submit();
        Assert.True(submit.Ok, submit.ToString());
        // After b1 is given as DelBarcode and the form is submitted, b1 still has Ex3 "三码", while
        // b2's Ex3 is null.
        Assert.Equal(("三码", null), (pda.Db.Queryable<BarBarcode>().First(r => r.Id == b1.Id).Ex3, pda.Db.Queryable<BarBarcode>().First(r => r.Id == b2.Id).Ex3));
    }

    [Fact]
    public async Task ToolsInStockAreTransferredToTheScannedLocation()
    {
        var d = new StockData(app);
        const long roleId = 1300000000102, userId = 1300000000111;
        if (!d.Db.Queryable<SysUserRole>().Any(u => u.UserId == userId && u.RoleId == roleId))
            d.Add(new SysUserRole { UserId = userId, RoleId = roleId });
        await app.PostAsync("stkRoleWhArea/saveRoleWhArea", new { roleId, warehouseIds = new[] { d.Warehouse }, whAreaIds = new[] { d.Area, d.Area2 } });
        // A client with an empty model name is used only for its database access, to add the
        // PrdCutterTransfer rule.
        BillNoRule(new PdaModelClient(app, ""), "PrdCutterTransfer");
        var tools = new[] { PdaModelClient.Code("T"), PdaModelClient.Code("T"), PdaModelClient.Code("T") }.Select(n => d.Add(new EngCutter { Number = n, Name = "铣刀", WhAreaId = d.Area, WhLocId = d.Loc })).ToList();
        // tools[2] has its area and location cleared, which leaves it out of stock and refused on
        // scan.
        d.Db.Updateable<EngCutter>().SetColumns(r => new EngCutter { WhAreaId = null, WhLocId = null }).Where(r => r.Id == tools[2]).ExecuteCommand();
        string Number(long id) => d.Db.Queryable<EngCutter>().First(r => r.Id == id).Number;
        var area2 = d.Db.Queryable<BdWhArea>().First(r => r.Id == d.Area2);
        var loc2 = d.Db.Queryable<BdWhLoc>().First(r => r.Id == d.Loc2);

        var pda = new PdaModelClient(app, "CutterTransfer");
        await pda.Open();
        await pda.Scan($"CK{area2.Number}|CW{loc2.Number}");
        Assert.Contains("不在库", (await pda.Scan(Number(tools[2]))).Message);
        await pda.Scan(Number(tools[0]));
        await pda.Scan(Number(tools[1]));
        // Submit is refused until an employee is picked, and that employee is added inline as the
        // selected value.
        Assert.Contains("仓管员", (await pda.Submit()).Message);
        await pda.Select("head.Employee", $"{d.Add(new BdEmployee { Number = PdaModelClient.Code("E"), Name = "李四" })}");

        var submit = await pda.Submit();
        Assert.True(submit.Ok, submit.ToString());
        Assert.All(tools[..2], id => Assert.Equal(d.Loc2, d.Db.Queryable<EngCutter>().First(r => r.Id == id).WhLocId));
    }

    [Fact]
    public async Task PartsOfTheRuleAreCheckedForAProductBarcode()
    {
        var pda = new PdaModelClient(app, "PrdPartsVerification");
        var (product, part1, part2) = (pda.Insert(new BdMaterial { Number = PdaModelClient.Code("P"), Name = "整机" }), pda.Insert(new BdMaterial { Number = PdaModelClient.Code("C"), Name = "电源" }), pda.Insert(new BdMaterial { Number = PdaModelClient.Code("C"), Name = "线材" }));
        var rule = pda.Insert(new PrdPartsVerificationRule { BillNo = PdaModelClient.Code("R"), Name = "整机配件", ProductId = product.Id });
        foreach (var (m, seq) in new[] { (part1, 1), (part2, 2) })
            pda.Insert(new PrdPartsVerificationRuleEntry { Id = rule.Id, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = seq, MaterialId = m.Id, Qty = 1 });
        var sn = pda.Insert(new BdBarcode { Barcode = PdaModelClient.Code("SN"), MaterialId = product.Id, Qty = 1 });
        BarBarcode Part(BdMaterial m) => pda.Insert(new BarBarcode { Barcode = PdaModelClient.Code("B"), MaterialId = $"{m.Id}", MaterialNumber = m.Number, Qty = 1 });
        var (b1, b2) = (Part(part1), Part(part2));
        BillNoRule(pda, "PrdPartsVerificationRecord");

        // Works through the raw endpoints: pda/create returns the tranId that every later call for
        // this screen must carry.
        var tranId = (long)(await app.PostAsync("pda/create?key=PrdPartsVerification")).Result["tranId"];
        // Picks a product barcode through the SourceInfo lookup. An unknown code is refused as a
        // missing barcode.
        Task<Envelope> Pick(string code) => app.PostAsync("pda/selectLookupData", new { tranId, key = "PrdPartsVerification", lookupKey = "SourceInfo", valueKey = code, lookupDataKey = "SourceInfo" });
        Task<Envelope> Scan(string code) => app.PostAsync("pda/scanBarcode", new { tranId, barcode = code });
        Assert.Contains("条码不存在", (await Pick("NO-SN")).Message);
        var picked = await Pick(sn.Barcode);
        Assert.True(picked.Ok, picked.ToString());
        await Scan(b1.Barcode);
        // With one of the rule's two parts scanned, submit is refused as incomplete, and it
        // succeeds once the second part is scanned.
        Assert.Contains("配件还未核对完成", (await app.PostAsync("pda/submit", new { tranId, key = "PrdPartsVerification" })).Message);
        await Scan(b2.Barcode);

        var submit = await app.PostAsync("pda/submit", new { tranId, key = "PrdPartsVerification" });
        Assert.True(submit.Ok, submit.ToString());
        var record = pda.Db.Queryable<PrdPartsVerificationRecord>().First(r => r.BarcodeId == sn.Id);
        // The barcode records share the verification record's Id, one for each scanned part, so
        // there are 2 here.
        Assert.Equal(2, pda.Db.Queryable<PrdPartsVerificationBarcodeRecord>().Count(r => r.Id == record.Id));
    }

    [Fact]
    public async Task PartsOfARulePickedWithoutAProductBarcodeAreRecorded()
    {
        var pda = new PdaModelClient(app, "PrdPartsVerification");
        var (product, part) = (pda.Insert(new BdMaterial { Number = PdaModelClient.Code("P"), Name = "整机" }), pda.Insert(new BdMaterial { Number = PdaModelClient.Code("C"), Name = "电源" }));
        var rule = pda.Insert(new PrdPartsVerificationRule { BillNo = PdaModelClient.Code("R"), Name = "整机配件", ProductId = product.Id });
        pda.Insert(new PrdPartsVerificationRuleEntry { Id = rule.Id, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 1, MaterialId = part.Id, Qty = 1 });
        var b = pda.Insert(new BarBarcode { Barcode = PdaModelClient.Code("B"), MaterialId = $"{part.Id}", MaterialNumber = part.Number, Qty = 1 });
        BillNoRule(pda, "PrdPartsVerificationRecord");

        var tranId = (long)(await app.PostAsync("pda/create?key=PrdPartsVerification")).Result["tranId"];
        // The rule is picked by its BillNo through ScanHead.BillNo instead of through a product
        // barcode, so the record is saved with a null BarcodeId and one part record.
        var picked = await app.PostAsync("pda/selectLookupData", new { tranId, key = "PrdPartsVerification", lookupKey = "ScanHead.BillNo", valueKey = rule.BillNo, lookupDataKey = "ScanHead.BillNo" });
        Assert.True(picked.Ok, picked.ToString());
        await app.PostAsync("pda/scanBarcode", new { tranId, barcode = b.Barcode });

        var submit = await app.PostAsync("pda/submit", new { tranId, key = "PrdPartsVerification" });
        Assert.True(submit.Ok, submit.ToString());
        var record = pda.Db.Queryable<PrdPartsVerificationRecord>().First(r => r.RuleId == rule.Id);
        Assert.Equal((null, 1), (record.BarcodeId, pda.Db.Queryable<PrdPartsVerificationBarcodeRecord>().Count(r => r.Id == record.Id)));
    }

    [Fact]
    public async Task WorkOrderOperationIsSentOutThenReceivedBack()
    {
        var dis = new PdaModelClient(app, "PdaPrdOutSrcDisModel");
        foreach (var entity in new[] { "PrdOperOutSrc", "PrdOperOutSrcRec" }) BillNoRule(dis, entity);
        var product = dis.Insert(new BdMaterial { Number = PdaModelClient.Code("P"), Name = "壳体", GrossWeight = 2 });
        var oper = dis.Insert(new EngOper { Number = PdaModelClient.Code("O"), Name = "电镀" });
        var supplier = dis.Insert(new BdSupplier { Number = PdaModelClient.Code("S"), Name = "外协厂" });
        var mi = dis.Insert(new PrdMi { BillNo = PdaModelClient.Code("MI"), MaterialId = product.Id, Qty = 10, Date = DateTime.Today });
        var entry = dis.Insert(new PrdMiEntry { Id = mi.Id, EntryId = Yitter.IdGenerator.YitIdHelper.NextId(), Seq = 1, OperNo = 10, OperId = oper.Id, IsOutSrc = true, OperQty = 10, DispatchQty = 10 });
        var dispatch = dis.Insert(new PrdDispatch { BillNo = PdaModelClient.Code("PG"), MiId = mi.Id, MiEntryId = entry.EntryId, MaterialId = product.Id, OperNo = 10, OperId = oper.Id, OperQty = 10, DispatchQty = 10, IsOutSrc = true });

        await dis.Open();
        Assert.Contains("没有找到制令单号", (await dis.Scan("NO-MI")).Message);
        await dis.Scan(mi.BillNo);
        // The order entry and its dispatch both allow 10, so 11 is refused and 4 is accepted.
        Assert.Contains("数量不能大于可派工数量", (await dis.Field("details.[0].execQty", "11")).Message);
        await dis.Field("details.[0].execQty", "4");
        Assert.Contains("请选择供应商", (await dis.Submit()).Message);
        await dis.Select("head.supplier", $"{supplier.Id}");
        var sent = await dis.Submit();
        Assert.True(sent.Ok, sent.ToString());
        // The outsourcing entry is found by the dispatch it came from and holds the 4 that was
        // sent.
        var outSrc = dis.Db.Queryable<PrdOperOutSrcEntry>().First(r => r.DispatchId == dispatch.Id);
        Assert.Equal(4, outSrc.Qty);

        var rec = new PdaModelClient(app, "PdaPrdOutSrcRecModel");
        await rec.Open();
        // The entry's Id is its head's id, and that id finds the outsourcing bill number scanned
        // on the receiving screen.
        await rec.Scan(dis.Db.Queryable<PrdOperOutSrc>().First(r => r.Id == outSrc.Id).BillNo);
        await rec.Field("details.[0].execQty", "3");
        var received = await rec.Submit();
        Assert.True(received.Ok, received.ToString());
        // The receipt entry points back to the outsourcing entry through SrcBillEntryId and holds
        // the 3 received.
        Assert.Equal(3, dis.Db.Queryable<PrdOperOutSrcRecEntry>().First(r => r.SrcBillEntryId == outSrc.EntryId).Qty);
    }

    [Fact]
    public async Task EmployeeCardMaterialsAreSearchedAfterAScanOrAPick()
    {
        var pda = new PdaModelClient(app, "projEmpCard");
        var no = PdaModelClient.Code("E");
        var card = pda.Insert(new ProjEmpCard { Id = Yitter.IdGenerator.YitIdHelper.NextId(), Number = no, Name = "张三", EmployeeNo = no });
        pda.Insert(new ProjEmpCardBind { Id = Yitter.IdGenerator.YitIdHelper.NextId(), EmpCardId = card.Id, MaterialNumber = "EM1", MaterialName = "螺丝" });
        await pda.Open();
        // Searching before any employee is scanned or picked is refused.
        Assert.Contains("请先扫描员工或选择员工", (await pda.Select("sourceSearch", "")).Message);
        // The card's Number and EmployeeNo are the same code, and scanning that code selects the
        // card.
        var scan = await pda.Scan(no);
        Assert.True(scan.Ok, scan.ToString());
        // the screen's cells keep the names the scan wrote
        Assert.Equal($"empCardId={card.Id},empCardNumber={no},empCardName=张三", string.Join(",", scan.Result["sourceCells"].AsObject().Select(p => $"{p.Key}={p.Value}")));
        var search = await pda.Select("sourceSearch", "");
        Assert.True(search.Ok, search.ToString());
        Assert.Equal("EM1:螺丝", string.Join(",", search.Result["sources"].AsArray().Select(u => $"{u["title"]}:{u["value"]}")));
        // the card picked from the list instead of scanned
        await pda.Open();
        Assert.Equal($"{card.Id}", (string)(await pda.Lookup("sources.empcardnumber", no)).Result.AsArray().Single()["key"]);
        Assert.True((await pda.Select("sources.empcardnumber", $"{card.Id}")).Ok);
        search = await pda.Select("sourceSearch", "");
        Assert.True(search.Ok, search.ToString());
        Assert.Single(search.Result["sources"].AsArray());
    }

    [Fact]
    public async Task BarcodeQuantityChangeAsksForTheQuantityThenChangesIt()
    {
        var pda = new PdaModelClient(app, "ProjPdaModifyBarcodeModel");
        var code = PdaModelClient.Code("Q");
        var id = Yitter.IdGenerator.YitIdHelper.NextId();
        pda.Insert(new BarBarcode { Id = id, Barcode = code, MaterialNumber = "QM1", Qty = 10, Status = BarcodeStatus.Normal });
        pda.Insert(new BdBarcode { Id = id, Barcode = code, Qty = 10 });
        await pda.Open();
        var scan = await pda.Scan(code);
        Assert.True(scan.Ok, scan.ToString());
        // Submit without ModifyQty asks for the quantity. After the field is set to 7, the barcode
        // quantity goes from 10 to 7.
        Assert.Contains("请输入修改数量", (await pda.Submit("submit", "{}")).Message);
        Assert.True((await pda.Field("BarcodeCells.ModifyQty", "7")).Ok);
        var submit = await pda.Submit("submit", "{}");
        Assert.True(submit.Ok, submit.ToString());
        Assert.Equal(7m, pda.Db.Queryable<BarBarcode>().First(u => u.Id == id).Qty);
    }

    [Fact]
    public async Task CloudStockQueryPagesTheErpStockOfThePickedOrganisation()
    {
        var folder = Directory.CreateTempSubdirectory("lanvirex-k3-").FullName;
        File.WriteAllText(Path.Combine(folder, "ORG_Organizations.json"), """{"PkFieldName":"FOrgID","Rows":[{"FOrgID":1,"FNumber":"100","FName":"总公司"}]}""");
        // Two stock rows of the same organisation, for materials 5001 and 5002.
        File.WriteAllText(Path.Combine(folder, "STK_Inventory.json"), """
            {"Rows":[{"FID":801,"FMaterialId":{"FMasterId":5001,"FNumber":"WL001","FName":"螺丝","FSpecification":"M6"},"FLot":{"FNumber":"L01"},"FProduceDate":"2026-01-05","FStockUnitId":{"FName":"个"},"FQty":12.5,"FBaseQty":12.5,"FStockId":{"FNumber":"CK01","FName":"原料仓"},"FStockOrgId":{"FNumber":"100"}},
                     {"FID":802,"FMaterialId":{"FMasterId":5002,"FNumber":"WL002","FName":"螺母","FSpecification":"M6"},"FLot":{"FNumber":"L01"},"FProduceDate":"2026-01-05","FStockUnitId":{"FName":"个"},"FQty":3,"FBaseQty":3,"FStockId":{"FNumber":"CK01","FName":"原料仓"},"FStockOrgId":{"FNumber":"100"}}]}
            """);
        File.WriteAllText(Path.Combine(folder, "BD_MATERIAL.json"), """{"PkFieldName":"FMATERIALID","Rows":[{"FMATERIALID":5001,"FNumber":"WL001","FName":"螺丝"}]}""");
        K3CloudStore.DataFolder = folder;
        var pda = new PdaModelClient(app, "PdaCloudInventoryQueryModel");
        await pda.Open();
        Assert.Contains("没有找到指定Lookup", (await pda.Select("sources.Nope", "1")).Message);
        var org = await pda.Select("sources.org", "1");
        // The picked organisation is shown as [FNumber]FName, so 100 and 总公司 give [100]总公司.
        Assert.Equal("[100]总公司", (string)org.Result["sourceCells"]["Org"]);
        // Only WL001 is in the material file, so the first lookup row for "WL" is WL001.
        Assert.Equal("WL001", (string)(await pda.Lookup("sources.Material", "WL")).Result[0]["title"]);
        Assert.Equal("[WL001]螺丝", (string)(await pda.Select("sources.Material", "5001")).Result["sourceCells"]["Material"]);

        var found = await pda.Select("sourceSearch", "");
        Assert.True(found.Ok, found.ToString());
        // With material 5001 picked, the search returns only its row. The row's FQty of 12.5 and
        // its unit name give the subValue "12.5 个".
        Assert.Equal(["12.5 个"], found.Result["sources"].AsArray().Select(r => (string)r["subValue"]));
    }

    [Fact]
    public async Task WiseStockQueryOpensButRefusesItsLookups()
    {
        var pda = new PdaModelClient(app, "PdaWiseInventoryQueryModel");
        await pda.Open();
        // The screen opens, but its material lookup is refused as not found.
        Assert.Contains("没有找到指定Lookup", (await pda.Lookup("sources.Material", "WL")).Message);
    }
}
