/*
 * Drives several handheld screens end to end through PdaModelClient. Most tests insert rows, open
 * a screen by its model key, and feed it scans, field edits and selections. They assert on the
 * message or result tree each call returns, then submit and read the saved rows back through the
 * client's Db. Erp() writes JSON files into a fresh temporary folder and assigns
 * K3CloudStore.DataFolder, a static setting, so whichever call ran last decides which notice and
 * mapping the screens read.
 */
using Kingdee.CDP.WebApi.SDK.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Enum.Proj;
using Lanvirex.Tests.Production;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Other handheld screens: pallet check, Tesla tray, delivery-notice packing and process finishing.</summary>
public class OtherScreensTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>An ERP holding one delivery notice of customer C001 (short name LQ) for WL001 and its customer material mapping.</summary>
    private static void Erp()
    {
        // A new GUID per call gives each call its own folder, so files written for one test never
        // overwrite those of another.
        var folder = Path.Combine(Path.GetTempPath(), $"lanvirex-k3-{Guid.NewGuid():N}");
        Directory.CreateDirectory(folder);
        // The customer object is embedded in the notice; its FID 7001 is what the mapping's
        // FCustomerId refers to, and its short name LQ is the value later tests set or key box
        // rules on.
        var customer = """{"FID":7001,"FNumber":"C001","FName":"客户一","FShortName":"LQ"}""";
        var material = """{"FMasterId":5001,"FNumber":"WL001","FName":"端子"}""";
        // One notice, DN001 with FID 9001, holding one line of 5000 of WL001; tests reach it
        // either by scanning DN001 or by selecting 9001.
        File.WriteAllText(Path.Combine(folder, "SAL_DELIVERYNOTICE.json"),
            $$"""[{"FID":9001,"FBillNo":"DN001","FDate":"2026-12-01","FCustomerID":{{customer}},"FEntity":[{"FMaterialID":{{material}},"FQty":5000}]}]""");
        // Ties customer material number CM0000001 to WL001 for customer 7001; codes carrying
        // CM0000001 resolve to WL001, while numbers such as CM9 are refused in the tests below.
        File.WriteAllText(Path.Combine(folder, "SAL_CustMatMapping.json"),
            $$"""[{"FID":8001,"FCustMatNo":"CM0000001","FCustMatName":"客户料","FCustomerId":7001,"FEffective":true,"FMaterialId":{{material}}}]""");
        // Assigned through the type name, so the setting stays in force for later tests in the
        // same process until another call replaces it.
        K3CloudStore.DataFolder = folder;
    }

    [Fact]
    public async Task PalletIsLoggedOnlyWhenEveryBoxIsScanned()
    {
        // Each box bound to a pallet must be scanned before submit writes a ZfPackageLog for that
        // pallet.
        var pda = new PdaModelClient(app, "PdaProjZfPackageModel");
        var pallet = pda.Insert(new BarPackage { Id = NewId(), PackageBarcode = PdaModelClient.Code("P"), Status = 0 });
        // Boxes belong to the pallet through ParentPackageId; the stray barcode below has none,
        // and that is what gets its scan refused as not on the pallet.
        BarBarcode Box() => pda.Insert(new BarBarcode { Id = NewId(), Barcode = PdaModelClient.Code("X"), ParentPackageId = pallet.Id, MaterialNumber = "WL001" });
        var (b1, b2) = (Box(), Box());
        var stray = pda.Insert(new BarBarcode { Id = NewId(), Barcode = PdaModelClient.Code("X") });
        await pda.Open();
        // A code matching no pallet is refused with a pallet-not-found message.
        Assert.Contains("没有找到栈板", (await pda.Scan("NO-PALLET")).Message);
        // The pallet row itself was inserted with no material, yet the shown material is WL001,
        // the same as its boxes'.
        Assert.Equal("WL001", (string)(await pda.Scan(pallet.PackageBarcode)).Result["package"]["materialNumber"]);
        Assert.Contains("不在栈板", (await pda.Scan(stray.Barcode)).Message);
        await pda.Scan(b1.Barcode);
        // A second scan of b1 is refused as already scanned, so b1 stays counted once.
        Assert.Contains("已扫描", (await pda.Scan(b1.Barcode)).Message);
        // With b2 still unscanned, submit is refused and reports one box code not scanned.
        Assert.Contains("[1]个箱码没扫描", (await pda.Submit()).Message);
        await pda.Scan(b2.Barcode);

        Assert.True((await pda.Submit()).Ok);
        var log = pda.Db.Queryable<ZfPackageLog>().First(r => r.PackageId == pallet.Id);
        // The log keeps the scanned barcodes joined by commas, b1 then b2.
        Assert.Equal($"{b1.Barcode},{b2.Barcode}", log.Barcodes);
    }

    [Fact]
    public async Task TrayIsMadeFromFourFacesAndTheCheckCodeThenTakesCartons()
    {
        // Needed so that the check code's customer material CM0000001 resolves to WL001 through
        // the mapping.
        Erp();
        var pda = new PdaModelClient(app, "projPrivibexTrayPackage");
        // The carton's FMapNumber matches the mapping and is accepted later; the other's CM9 does
        // not and is refused with a customer-material-number message.
        var carton = pda.Insert(new BarPackage { Id = NewId(), PackageBarcode = PdaModelClient.Code("C"), FMapNumber = "CM0000001", Status = 0 });
        var other = pda.Insert(new BarPackage { Id = NewId(), PackageBarcode = PdaModelClient.Code("C"), FMapNumber = "CM9", Status = 0 });
        var tray = PdaModelClient.Code("T");
        await pda.Open();
        // Tray faces are scanned as '<tray>:1A' to '<tray>:1D'; once the first face is scanned, a
        // face of another tray is refused as not matching.
        await pda.Scan($"{tray}:1A");
        Assert.Contains("不符", (await pda.Scan("OTHER:1B")).Message);
        foreach (var face in "BCD") await pda.Scan($"{tray}:1{face}");
        // The check code has the form 'V:<tray>:P<customer material>:Q<qty>'; a tray part other
        // than the scanned tray is refused.
        Assert.Contains("校验码与托码不符", (await pda.Scan("V:WRONG:PCM0000001:Q300")).Message);
        var shown = await pda.Scan($"V:{tray}:PCM0000001:Q300");
        // The new tray package is found through PackageBarcode1, which holds its first face code,
        // because its PackageBarcode is known only from the packageNo the scan returned.
        var made = pda.Db.Queryable<BarPackage>().First(r => r.PackageBarcode1 == $"{tray}:1A");
        // Q300 became Qty 300 and PCM0000001 became WL001 through the mapping.
        Assert.Equal((300m, "WL001"), (made.Qty, made.MaterialNumber));
        Assert.Equal(made.PackageBarcode, (string)shown.Result["packageNo"]);
        Assert.Contains("客户料号", (await pda.Scan(other.PackageBarcode)).Message);
        await pda.Scan(carton.PackageBarcode);

        Assert.True((await pda.Submit()).Ok);
        // Submit binds the accepted carton under the new tray package through ParentPackageId.
        Assert.Equal(made.Id, pda.Db.Queryable<BarPackage>().First(r => r.Id == carton.Id).ParentPackageId);
    }

    [Fact]
    public async Task NoticeBoxTakesBarcodesOfTheMappedMaterialUpToItsQuantity()
    {
        // The screen reads the notice, its customer and the mapping from the files Erp() writes.
        Erp();
        var pda = new PdaModelClient(app, "PdaProjPackageModel");
        // Bar makes a Normal barcode of a given quantity; the WL002 one does not match the box's
        // WL001.
        BarBarcode Bar(decimal qty, string material = "WL001") => pda.Insert(new BarBarcode { Id = NewId(), Barcode = PdaModelClient.Code("B"), MaterialNumber = material, Qty = qty, Status = BarcodeStatus.Normal });
        var (b1, b2, wrong) = (Bar(0.4m), Bar(0.6m), Bar(1, "WL002"));
        // The label starts with CM0000001, which resolves to WL001, and ends with a unique suffix.
        var label = "CM00000010001000-" + PdaModelClient.Code("");
        await pda.Open();
        // The short name LQ, the notice customer's, is set before anything is scanned.
        await pda.Field("SetCustShortName", "LQ");
        // A barcode scanned before any box number is refused; the order is notice, box label, then
        // barcodes.
        Assert.Contains("请先扫描箱号", (await pda.Scan(b1.Barcode)).Message);
        Assert.Equal("DN001", (string)(await pda.Scan("DN001")).Result["sourceCells"]["billNo"]);
        // A label too short for its format is refused with a format message.
        Assert.Contains("箱码格式不正确", (await pda.Field("sources.packageNo", "SHORT")).Message);
        Assert.Equal("WL001", (string)(await pda.Field("sources.packageNo", label)).Result["sourceCells"]["material"]);
        // WL002 does not match the box's WL001 and is refused as not matching.
        Assert.Contains("不匹配", (await pda.Scan(wrong.Barcode)).Message);
        await pda.Scan(b1.Barcode);
        // Only b1's 0.4 is in the box, and submit is refused with the per-box quantity 1000 in its
        // message; once b2 adds 0.6 the same submit goes through.
        Assert.Contains("每箱数量(PCS)为[1000]", (await pda.Submit()).Message);
        await pda.Scan(b2.Barcode);

        Assert.True((await pda.Submit()).Ok);
        var box = pda.Db.Queryable<BarPackage>().First(r => r.PackageBarcode == label);
        // The saved box carries the notice number DN001 and the customer number C001 from the
        // notice's FCustomerID.
        Assert.Equal(("DN001", "C001"), (box.FBillNo, box.FCustNumber));
        // Both scanned barcodes, and not the refused WL002 one, end up bound under the box.
        Assert.Equal(2, pda.Db.Queryable<BarBarcode>().Count(r => r.ParentPackageId == box.Id));
    }

    [Fact]
    public async Task LqBoxLabelIsReadFromItsAtFields()
    {
        Erp();
        var pda = new PdaModelClient(app, "PdaProjPackageLQModel");
        await pda.Open();
        // The notice is selected by its FID 9001 instead of being scanned by number.
        await pda.Select("sources.billNo", "9001");
        // The LQ label is split on '@'; with only two fields it is refused as badly formed.
        Assert.Contains("箱码格式不正确", (await pda.Field("sources.packageNo", "A@CM0000001")).Message);
        // With four fields, the second, CM0000001, gives WL001 and the last gives pcs '1000'
        // without its leading space.
        var shown = (await pda.Field("sources.packageNo", "A@CM0000001@B@ 1000")).Result["sourceCells"];
        Assert.Equal(("WL001", "1000"), ((string)shown["material"], (string)shown["pcs"]));
    }

    [Fact]
    public async Task ThreeInOneBoxTakesOneBarcodePerInnerBox()
    {
        Erp();
        var pda = new PdaModelClient(app, "PdaProjThreeinonePackageModel");
        // Each barcode holds 500 Pcs and is in stock.
        BarBarcode Bar() => pda.Insert(new BarBarcode { Id = NewId(), Barcode = PdaModelClient.Code("B"), MaterialNumber = "WL001", Qty = 500, UnitName = "Pcs", IsInStock = true });
        var (b1, b2) = (Bar(), Bar());
        // The outer label has the form 'O@CM0000001@<unique>@1000'; its last field, 1000, is what
        // becomes PackageBarQty after submit.
        var outer = "O@CM0000001@" + PdaModelClient.Code("") + "@1000";
        await pda.Open();
        await pda.Select("sources.billNo", "9001");
        await pda.Scan(outer);
        // An inner label whose customer material CM9 differs from the outer's CM0000001 is refused
        // as not consistent.
        Assert.Contains("不一致", (await pda.Scan("I@1@CM9@2@500")).Message);
        await pda.Scan("I@1@CM0000001@2@500");
        await pda.Scan(b1.Barcode);
        // Inner box 1 already holds b1, so scanning it again is refused; each inner box takes one
        // barcode.
        Assert.Contains("内箱已扫描", (await pda.Scan("I@1@CM0000001@2@500")).Message);
        await pda.Scan("I@2@CM0000001@2@500");
        await pda.Scan(b2.Barcode);

        Assert.True((await pda.Submit()).Ok);
        var box = pda.Db.Queryable<BarPackage>().First(r => r.PackageBarcode == outer);
        // Two barcodes of 500 are bound, and PackageBarQty is the outer label's 1000.
        Assert.Equal((2, 1000m), (pda.Db.Queryable<BarBarcode>().Count(r => r.ParentPackageId == box.Id), box.PackageBarQty));
        // b2's Ex3 keeps the inner label it was scanned under, inner box 2.
        Assert.Equal("I@2@CM0000001@2@500", pda.Db.Queryable<BarBarcode>().First(r => r.Id == b2.Id).Ex3);
    }

    [Fact]
    public async Task CustomerViewTakesAnOwnInStockBoxAgainstTheNotice()
    {
        Erp();
        var pda = new PdaModelClient(app, "ProjAlnedorCustPackageView");
        // The box exists only in the database, with FMapNumber CM0000001 and Qty 1000; the screen
        // finds it by its barcode.
        var box = pda.Insert(new BarPackage { Id = NewId(), PackageBarcode = PdaModelClient.Code("LM"), FMapNumber = "CM0000001", Qty = 1000, Status = 0 });
        await pda.Open();
        await pda.Field("ScanType", "1");
        Assert.Equal("DN001", (string)(await pda.Scan("DN001")).Result["sourceCells"]["billNo"]);
        // A box code matching no package is refused as not found.
        Assert.Contains("没有找到", (await pda.Field("sources.packageNo", "NO-BOX")).Message);
        var shown = (await pda.Field("sources.packageNo", box.PackageBarcode)).Result["sourceCells"];
        // The material WL001 matches the box's CM0000001 through the mapping, and pcs matches its
        // Qty of 1000.
        Assert.Equal(("WL001", "1000"), ((string)shown["material"], (string)shown["pcs"]));
    }

    [Fact]
    public async Task AlnedorViewPicksTheBoxRuleOfTheNoticeCustomer()
    {
        Erp();
        var pda = new PdaModelClient(app, "ProjPdaAlnedorPackageViewModel");
        await pda.Open();
        // Selecting the notice looks for a box code rule of the notice customer, short name LQ;
        // here it is asserted that none is found and the missing-rule message comes back.
        Assert.Contains("找不到箱码规则配置", (await pda.Select("sources.billNo", "9001")).Message);
        pda.Insert(new ProjBoxCodeParseRule { Id = NewId(), Number = PdaModelClient.Code("R"), Name = "LQ规则", CustomerShortName = "LQ" });
        // A second client opens the screen afresh after the LQ rule is inserted, and selecting the
        // same notice shows that rule's name.
        var pdaB = new PdaModelClient(app, "ProjPdaAlnedorPackageViewModel");
        await pdaB.Open();
        Assert.Equal("LQ规则", (string)(await pdaB.Select("sources.billNo", "9001")).Result["sourceCells"]["ruleName"]);
    }

    [Fact]
    public async Task AlnedorViewOpenedAnewDoesNotKeepTheNoticeOfTheLastSavedBox()
    {
        Erp();
        var pda = new PdaModelClient(app, "ProjPdaAlnedorPackageViewModel");
        pda.Insert(new ProjBoxCodeParseRule { Id = NewId(), Number = PdaModelClient.Code("R"), Name = "LQ规则", CustomerShortName = "LQ" });
        // Stored screen content for this model key and user names notice 9001 / DN001, yet the
        // opened screen below shows no billNo.
        pda.Insert(new SysModelPdaBarUc { Id = NewId(), ModelKey = "ProjPdaAlnedorPackageViewModel", UserId = 1300000000111, ModelContent = """{"Data":{"HeadInfo":{"FInterId":"9001","FBillNo":"DN001"}}}""" });
        Assert.Null((string)(await pda.Open()).Result["show"]["sourceCells"]["billNo"]);
        // A notice lookup by 'DN' still succeeds after such an open.
        Assert.True((await pda.Lookup("sources.billNo", "DN")).Ok);
    }

    [Fact]
    public async Task AlnedorViewSavesTheFullBoxItScanned()
    {
        Erp();
        var pda = new PdaModelClient(app, "ProjPdaAlnedorPackageViewModel");
        // A rule of no customer, picked by hand below, so that the notice customer's rules stay as the other tests make them.
        var rule = pda.Insert(new ProjBoxCodeParseRule { Id = NewId(), Number = PdaModelClient.Code("R"), Name = "分段" });
        // Four detail lines of one rule: outer and inner codes alike are split on '|', segment 1
        // giving the customer material number and segment 2 the quantity.
        foreach (var (type, field, segment) in new[] { (BoxCodeType.OuterBox, FieldName.CustomMaterialNumber, 1), (BoxCodeType.OuterBox, FieldName.Quantity, 2), (BoxCodeType.InnerBox, FieldName.CustomMaterialNumber, 1), (BoxCodeType.InnerBox, FieldName.Quantity, 2) })
            pda.Insert(new ProjBoxCodeParseRuleDetail { Id = rule.Id, EntryId = NewId(), BoxCodeType = type, FieldName = field, BoxCodeSource = BoxCodeSource.CombinedCode, ParseMethod = ParseMethod.Separator, Separator = "|", SegmentNumber = segment });
        // The outer code asks for 2000 in segment 2; each inner label scanned below gives 1000.
        var outer = "CM0000001|2000|" + PdaModelClient.Code("O");
        // A voided package already holds the same outer code; the checks at the end show the save
        // makes a separate normal box and binds nothing to the voided one.
        var voided = pda.Insert(new BarPackage { Id = NewId(), PackageBarcode = outer, Status = (int)BarPackageStatus.已作废 });
        // Labels of 1000 Pcs each, in stock; two of them fill the 2000 box.
        BarBarcode Label() => pda.Insert(new BarBarcode { Id = NewId(), Barcode = PdaModelClient.Code("L"), MaterialNumber = "WL001", Qty = 1000, UnitName = "Pcs", IsInStock = true });
        var (b1, b2) = (Label(), Label());
        await pda.Open();
        await pda.Select("sources.billNo", "9001");
        // The rule is picked by its Id through the billNoRepeat field.
        await pda.Select("sources.billNoRepeat", $"{rule.Id}");
        // A voided box holds the outer code; the box is full after b2, and the last inner label has no barcode after it.
        foreach (var code in new[] { outer, "CM0000001|1000|1", b1.Barcode, "CM0000001|1000|2", b2.Barcode, "CM0000001|1000|3" })
            await pda.Scan(code);

        var submit = await pda.Submit();
        // The envelope's text is shown as the failure message if the submit is refused.
        Assert.True(submit.Ok, submit.ToString());
        // Filtering on the normal status picks the new box rather than the voided one with the
        // same code.
        var box = pda.Db.Queryable<BarPackage>().First(r => r.PackageBarcode == outer && r.Status == (int)BarPackageStatus.正常);
        // Only b1 and b2 are bound; both lists are sorted, so scan order does not matter.
        Assert.Equal(new[] { b1.Id, b2.Id }.Order(), pda.Db.Queryable<BarBarcode>().Where(r => r.ParentPackageId == box.Id).Select(r => r.Id).ToList().Order());
        Assert.False(pda.Db.Queryable<BarBarcode>().Any(r => r.ParentPackageId == voided.Id));
    }

    [Fact]
    public async Task StartedWorkIsFinishedFromTheHandheld()
    {
        var d = new ProdData(app);
        var (mi, e10, _) = await d.AuditedMi(app, 100);
        Assert.True((await app.PostAsync("prdDispatch/dispatch", new[] { new { id = mi, entryId = e10, dispatchDate1 = d.DispatchLine(30) } })).Ok);
        // The dispatch row of entry e10 supplies the bill number scanned below.
        var dispatch = d.Db.Queryable<PrdDispatch>().First(u => u.MiEntryId == e10);
        var pda = new PdaModelClient(app, "OperProcessFinish");
        await pda.Open();
        // Before work is started the dispatch bill number is not found; after startWork the same
        // scan succeeds.
        Assert.Contains("没有找到派工单号", (await pda.Scan(dispatch.BillNo)).Message);
        Assert.True((await app.PostAsync("prdOperReport/startWork", new { dispatchId = dispatch.Id, operEmpId = d.Employee, startTime = DateTime.Now })).Ok);
        Assert.True((await pda.Scan(dispatch.BillNo)).Ok);
        await pda.Select("ReportEmp", $"{d.Employee}");
        // Submitting with no qualified quantity is refused because the finish quantity must be
        // above 0; finishTime travels in the submit body.
        Assert.Contains("完工数量必须大于0", (await pda.Submit("Submit", "{\"finishTime\":\"2026-12-13 10:00:00\"}")).Message);
        await pda.Field("QualifiedQty", "12");

        Assert.True((await pda.Submit("Submit", "{\"finishTime\":\"2026-12-13 10:00:00\"}")).Ok);
        // The 12 entered as QualifiedQty becomes the dispatch's FinishQty.
        Assert.Equal(12, d.Db.Queryable<PrdDispatch>().First(u => u.Id == dispatch.Id).FinishQty);
    }

    private static long NewId() => ProdData.NewId();
}
