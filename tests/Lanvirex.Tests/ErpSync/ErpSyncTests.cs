/*
 * Integration tests that drive the external-sync HTTP endpoints through the AppFactory client
 * against K3CloudStore, whose starting rows the constructor writes as JSON files into a temp
 * folder. Pull tests first call Setup, which registers the shared pull settings once, and then
 * pull through Sync and check the mapped local rows, the result text and the pull log. Push tests
 * insert approved local bills directly with SqlSugar and register a push setting built from Map
 * entries. They then push the bill and check its PushFlag, the bill read back from the store and
 * the push log. Order matters: basic data such as BdMaterial, BdWhArea or BdWarehouse must be
 * pulled before the bills that look it up. The last tests cover refused requests and the
 * production machine interface.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Kingdee.CDP.WebApi.SDK.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Xunit;

namespace Lanvirex.Tests.ErpSync;

/// <summary>ERP sync through ExternalSyncService against the Kingdee stand-in: pull settings map its rows into the tables, push settings map bills into it.</summary>
public class ErpSyncTests : IClassFixture<AppFactory>
{
    /// <summary>
    /// Shared by every test in the class; supplies Services, Client and the GetAsync/PostAsync
    /// helpers that return an Envelope.
    /// </summary>
    private readonly AppFactory app;
    /// <summary>
    /// A property rather than a field, so the client is fetched from the app's service container on
    /// every access and queries go through the app's own registration.
    /// </summary>
    private ISqlSugarClient Db => app.Services.GetRequiredService<ISqlSugarClient>();
    /// <summary>
    /// Static, so one gate is shared by every instance of the class (xUnit builds a new instance
    /// per test). It makes the check-then-add in Setup and AuditedAdjustments atomic, so two
    /// callers cannot both add the same setting number.
    /// </summary>
    private static readonly SemaphoreSlim Once = new(1, 1);

    /// <summary>
    /// Runs before every test, because xUnit constructs the class once per test.
    /// </summary>
    public ErpSyncTests(AppFactory app)
    {
        this.app = app;
        // Rows the stand-in ERP starts with (one <FormId>.json each); every fixture gets its own folder.
        if (K3CloudStore.DataFolder?.Contains("lanvirex-p7") == true) return;
        // CreateTempSubdirectory appends a random suffix to the prefix, so each new folder name is
        // unique yet still matches the check above.
        var folder = Directory.CreateTempSubdirectory("lanvirex-p7-").FullName;
        // Two units, Pcs and kg. The other files refer to them by FNumber, and kg's FForbidStatus
        // of "B" is what the first pull test expects to see as IsForbid.
        File.WriteAllText(Path.Combine(folder, "BD_UNIT.json"), """
            {"PkFieldName": "FUNITID", "Rows": [{"FUNITID": 1001, "FNumber": "Pcs", "FName": "个", "FApproveDate": "2026-01-01"},
              {"FUNITID": 1002, "FNumber": "kg", "FName": "千克", "FForbidStatus": "B"}]}
            """);
        // Each material names its base unit by FNumber inside FBaseUnitId; the BdMaterial setting
        // resolves that reference through BdUnit.
        File.WriteAllText(Path.Combine(folder, "BD_MATERIAL.json"), """
            {"PkFieldName": "FMATERIALID", "Rows": [{"FMATERIALID": 2001, "FNumber": "M001", "FName": "螺栓", "FBaseUnitId": {"FNumber": "Pcs"}},
              {"FMATERIALID": 2002, "FNumber": "M002", "FName": "钢板", "FBaseUnitId": {"FNumber": "kg"}}]}
            """);
        // Read by both the BdWarehouse and the BdOwner settings; the number "200" is the owner
        // later expected on PO002's line.
        File.WriteAllText(Path.Combine(folder, "ORG_Organizations.json"), """{"PkFieldName": "FORGID", "Rows": [{"FORGID": 3001, "FNumber": "100", "FName": "总部"}, {"FORGID": 3002, "FNumber": "200", "FName": "分厂"}]}""");
        // The single stock row 4001 is pulled through BdWhArea; later tests find that area by EsId
        // "4001" and expect a BdWhLoc under it.
        File.WriteAllText(Path.Combine(folder, "BD_STOCK.json"), """{"PkFieldName": "FStockId", "Rows": [{"FStockId": 4001, "FNumber": "CK01", "FName": "原料仓", "FUseOrgId": {"FNumber": "100"}}]}""");
        // S001 and S002 are the suppliers that the two purchase orders refer to.
        File.WriteAllText(Path.Combine(folder, "BD_Supplier.json"), """{"PkFieldName": "FSupplierId", "Rows": [{"FSupplierId": 5001, "FNumber": "S001", "FName": "供应商"}, {"FSupplierId": 5002, "FNumber": "S002", "FName": "供应商二"}]}""");
        // a purchase order of two lines (entry ids given by the ERP), a count bill and its scheme (a material range)
        File.WriteAllText(Path.Combine(folder, "PUR_PurchaseOrder.json"), """
            [{"FID": 6001, "FBillNo": "PO001", "FDate": "2026-12-01", "FSupplierId": {"FNumber": "S001"}, "FReceiveOrgId": {"FNumber": "100"}, "FBillTypeID": "x",
              "FPOOrderEntry": [{"FMaterialId": {"FNumber": "M001"}, "FStockQty": 3, "FStockUnitID": {"FNumber": "Pcs"}},
                                {"FMaterialId": {"FNumber": "M002"}, "FStockQty": 4, "FStockUnitID": {"FNumber": "kg"}}]},
             {"FID": 6002, "FBillNo": "PO002", "FDate": "2026-12-02", "FSupplierId": {"FNumber": "S002"}, "FReceiveOrgId": {"FNumber": "200"}, "FBillTypeID": "x",
              "FPOOrderEntry": [{"FMaterialId": {"FNumber": "M001"}, "FStockQty": 6, "FStockUnitID": {"FNumber": "Pcs"}}]}]
            """);
        // The count bill refers to scheme 7101 only by FSchemeId. The scheme's range from M001 to
        // M002 is what the stock-count test expects as the bill's two materials.
        File.WriteAllText(Path.Combine(folder, "STK_StockCountInput.json"), """[{"FID": 7001, "FBillNo": "PD001", "FSchemeId": 7101}]""");
        File.WriteAllText(Path.Combine(folder, "STK_StockCountScheme.json"), """[{"FID": 7101, "FBillNo": "FA001", "FMaterialId": {"FNumber": "M001"}, "FMaterialIdTo": {"FNumber": "M002"}}]""");
        // a stock row kept in the stock unit Pcs, its base quantity in the base unit kg
        File.WriteAllText(Path.Combine(folder, "STK_Inventory.json"), """
            [{"FID": 8001, "FStockId": {"FID": 4001, "FNumber": "CK01"}, "FStockOrgId": {"FNumber": "100"}, "FOwnerId": {"FNumber": "100"},
              "FMaterialId": {"FNumber": "M002"}, "FBaseQty": 24, "FBaseUnitId": {"FNumber": "kg"}, "FStockUnitId": {"FNumber": "Pcs"}, "FLot": {"FName": "L1"}}]
            """);
        // Set only after every file is written, so the guard above matches a folder only once it
        // is complete.
        K3CloudStore.DataFolder = folder;
    }

    /// <summary>
    /// Builds one pull-setting entry. An empty local name still lists an ERP field to read without
    /// a column of its own, and "X AS Y" aliases a nested field. refSetting names the pull setting
    /// used to resolve the value into a local id.
    /// </summary>
    private static JsonObject Entry(string local, string es, bool isEntry = false, string refSetting = null) =>
        new() { ["localFieldName"] = local, ["esFieldName"] = es, ["isEntry"] = isEntry, ["refPullSettingNumber"] = refSetting };

    /// <summary>
    /// lastPullTime is set to an early fixed value so that pullByLastPullTime has every row in
    /// range. The assertion message carries the whole envelope for diagnosis.
    /// </summary>
    private async Task AddPullSetting(string number, string formId, params JsonObject[] entries)
    {
        var r = await app.PostAsync("esSyncPullSetting/add", new JsonObject
        { ["number"] = number, ["esType"] = "K3Cloud", ["esBizKey"] = formId, ["lastPullTime"] = "2022-01-01", ["entries"] = new JsonArray(entries) });
        Assert.True(r.Ok, r.ToString());
    }

    /// <summary>Settings of the pulls the tests share, added once per fixture.</summary>
    private async Task Setup()
    {
        // Held across the existence check and all ten adds, so concurrent tests cannot register
        // duplicate settings.
        await Once.WaitAsync();
        try
        {
            // BdUnit is the first setting added, so its presence is taken as a sign that the whole
            // set already exists.
            if (Db.Queryable<EsSyncPullSetting>().Any(u => u.Number == "BdUnit")) return;
            // Added before BdMaterial because BdMaterial's UnitId entry refers to it by number.
            await AddPullSetting("BdUnit", "BD_UNIT", Entry("Number", "FNumber"), Entry("Name", "FName"), Entry("EsNumber", "FNumber"), Entry("", "FForbidStatus"));
            await AddPullSetting("BdMaterial", "BD_MATERIAL", Entry("Number", "FNumber"), Entry("Name", "FName"), Entry("EsId", "FMATERIALID"),
                Entry("UnitId", "FBaseUnitId.FNumber AS FUnitNumber", refSetting: "BdUnit"));
            // BdWarehouse and BdOwner read the same ORG_Organizations rows into different local
            // tables.
            await AddPullSetting("BdWarehouse", "ORG_Organizations", Entry("Number", "FNumber"), Entry("Name", "FName"), Entry("EsNumber", "FNumber"), Entry("", "FForbidStatus"));
            await AddPullSetting("BdOwner", "ORG_Organizations", Entry("Number", "FNumber"), Entry("Name", "FName"), Entry("EsNumber", "FNumber"), Entry("", "FForbidStatus"));
            await AddPullSetting("BdSupplier", "BD_Supplier", Entry("Number", "FNumber"), Entry("Name", "FName"), Entry("EsNumber", "FNumber"), Entry("", "FForbidStatus"));
            // There is no BD_Department file, so this setting is only registered.
            await AddPullSetting("BdDepartment", "BD_Department", Entry("Number", "FNumber"), Entry("Name", "FName"), Entry("EsId", "FID"), Entry("", "FForbidStatus"),
                Entry("", "FUseOrgId.FNumber AS FUseOrgIdNumber"));
            // Purchase orders, inventory rows and count bills are pulled with settings that have
            // few or no entries, yet the tests still expect references, lines and ranges filled.
            // The service does that mapping for these form ids.
            await AddPullSetting("NewPurPurchaseOrder", "PUR_PurchaseOrder");
            await AddPullSetting("StkStockCountInputPull", "STK_StockCountInput", Entry("EsBillNo", "FBillNo"), Entry("", "FSchemeId"));
            await AddPullSetting("StkInventory", "STK_Inventory");
            await AddPullSetting("BdWhArea", "BD_STOCK", Entry("Number", "FNumber"), Entry("Name", "FName"), Entry("EsId", "FID"), Entry("", "FForbidStatus"),
                Entry("", "FUseOrgId.FNumber AS FUseOrgIdNumber"));
        }
        finally { Once.Release(); }
    }

    /// <summary>
    /// A GET with the setting number as a query argument. A null billNo becomes an empty BillNo,
    /// which the tests use to mean "all bills"; a given number limits the sync to that bill.
    /// </summary>
    private Task<Envelope> Sync(string action, string setting, string billNo = null) =>
        app.GetAsync($"externalSync/{action}", new { tenantName = "", EsType = "K3Cloud", SettingNumber = setting, BillNo = billNo ?? "" });

    [Fact]
    public async Task PullMapsErpRowsAndResolvesReferences()
    {
        await Setup();
        // No BdUnit pull comes first here, so the kg unit must arrive through the reference on
        // UnitId.
        var r = await Sync("pull", "BdMaterial");
        Assert.True(r.Ok, r.ToString());
        Assert.Contains("M002 拉取完成", r.Result.ToString());

        var m2 = Db.Queryable<BdMaterial>().First(u => u.EsNumber == "M002");
        // EsId holds FMATERIALID 2002 as a string.
        Assert.Equal(("钢板", "2002"), (m2.Name, m2.EsId));
        var kg = Db.Queryable<BdUnit>().First(u => u.Id == m2.UnitId); // the unit pulled through the reference
        Assert.Equal("kg", kg.EsNumber);
        // kg's FForbidStatus is "B", while Pcs has none.
        Assert.True(kg.IsForbid);
        // The same completion text is kept in the pull log and read back through its paging
        // endpoint.
        Assert.Contains("单据：M002 拉取完成", Messages(await app.PostAsync("esSyncPullLog/customQueryPage", new { page = 1, pageSize = 50 })));
    }

    [Fact]
    public async Task PullByLastPullTimeUpdatesRowsAndMovesTheTime()
    {
        await Setup();
        // A plain pull first, so the Pcs row exists and the timed pull reports an update rather
        // than an insert.
        Assert.True((await Sync("pull", "BdUnit")).Ok);
        var r = await Sync("pullByLastPullTime", "BdUnit");
        Assert.True(r.Ok, r.ToString());
        Assert.Contains("Pcs 拉取完成[更新]", r.Result.ToString());
        // A second pull must update the row in place, leaving one Pcs row.
        Assert.Equal(1, Db.Queryable<BdUnit>().Count(u => u.EsNumber == "Pcs"));
        // The timed pull moves LastPullTime from its early setup value to about now; five minutes
        // of slack absorbs test run time.
        Assert.True(Db.Queryable<EsSyncPullSetting>().First(u => u.Number == "BdUnit").LastPullTime > DateTime.Now.AddMinutes(-5));
    }

    [Fact]
    public async Task PushSavesTheBillInTheErpAndLogsIt()
    {
        // Creates two approved bills plus the StkMiscellaneousPush setting; only the first is
        // pushed by number.
        var (first, second) = await AuditedAdjustments();
        var r = await Sync("push", "StkMiscellaneousPush", first);
        Assert.True(r.Ok, r.ToString());
        Assert.Contains($"{first} 推送成功", r.Result.ToString());

        var bill = Db.Queryable<StkAdjustment>().First(u => u.BillNo == first);
        Assert.Equal(PushFlag.Full, bill.PushFlag);
        // Looks the saved bill up in the store by the ERP bill number written back to the local
        // bill, then reads its first entry's material.
        var erp = K3CloudStore.Shared.View("STK_MISCELLANEOUS", new() { ["Number"] = bill.EsBillNo });
        Assert.Equal("M001", (string)erp.SelectToken("Result.Result.FEntity[0].FMaterialId.FNumber"));
        var log = Db.Queryable<EsSyncPushLog>().First(u => u.BillNo == first);
        Assert.True(log.IsSuccess);
        // The log records the ERP bill number the push produced.
        Assert.Equal(bill.EsBillNo, log.TargetBillNo);
        Assert.Contains($"单据：{first} 推送成功[{bill.EsBillNo}]", Messages(await app.PostAsync("esSyncPushLog/customQueryPage", new { page = 1, pageSize = 50 })));
        await Task.Delay(300); // the ERP call log is written without waiting
        // The ERP call log shows the save call made by the push.
        Assert.Contains("WebApiSave", (await app.PostAsync("erpCloudApiCallLog/customQueryPage", new { page = 1, pageSize = 50 })).Result.ToJsonString());

        // pushed bills are not sent again; the next by time pushes only the other one
        Assert.Contains("没有需要推送的数据", (await Sync("push", "StkMiscellaneousPush", first)).Result.ToString());
        // The timed push selects bills not yet pushed, which leaves only the second bill.
        r = await Sync("pushByLastPushTime", "StkMiscellaneousPush");
        var other = Db.Queryable<StkAdjustment>().Includes(u => u.Entries).First(u => u.BillNo == second);
        Assert.Contains($"单据：{second} 推送成功[{other.EsBillNo}]", r.Result.ToString());
        Assert.DoesNotContain(first, r.Result.ToString());
        // each line takes the entry id of its own ERP bill
        var erpOther = K3CloudStore.Shared.View("STK_MISCELLANEOUS", new() { ["Number"] = other.EsBillNo });
        // The second bill's single line gets the FEntryID of its own ERP bill's first entry.
        Assert.Equal((string)erpOther.SelectToken("Result.Result.FEntity[0].FEntryID"), other.Entries.Single().EsEntryId);
    }

    [Fact]
    public async Task RejectedPushIsLoggedAndRetried()
    {
        var (billNo, _) = await AuditedAdjustments();
        var setting = Db.Queryable<EsSyncPushSetting>().First(u => u.Number == "StkMiscellaneousPush");
        // An empty EsBizKey gives the push no form to save into, so the push must fail.
        Db.Updateable<EsSyncPushSetting>().SetColumns(u => u.EsBizKey == "").Where(u => u.Id == setting.Id).ExecuteCommand();
        var r = await Sync("push", "StkMiscellaneousPush", billNo);
        Assert.Contains("推送失败", r.Result.ToString());
        // A failed push leaves the bill Failed rather than No or Full, and the log records
        // IsSuccess false.
        Assert.Equal(PushFlag.Failed, Db.Queryable<StkAdjustment>().First(u => u.BillNo == billNo).PushFlag);
        Assert.False(Db.Queryable<EsSyncPushLog>().First(u => u.BillNo == billNo).IsSuccess);

        // Restores the form id. This matters because other tests share the StkMiscellaneousPush
        // setting, and it lets the Failed bill be sent again.
        Db.Updateable<EsSyncPushSetting>().SetColumns(u => u.EsBizKey == "STK_MISCELLANEOUS").Where(u => u.Id == setting.Id).ExecuteCommand();
        // The Failed bill is selected again, unlike a Full one.
        Assert.Contains("推送成功", (await Sync("push", "StkMiscellaneousPush", billNo)).Result.ToString());
    }

    /// <summary>A purchase order arrives as an inbound notice, one line per ERP line, its references resolved; pulled again it is updated.</summary>
    [Fact]
    public async Task PurchaseOrderPullMakesANoticeOfEveryLine()
    {
        await Setup();
        // Materials first, so the order lines can resolve M001 and M002.
        Assert.True((await Sync("pull", "BdMaterial")).Ok);
        var r = await Sync("pull", "NewPurPurchaseOrder");
        Assert.True(r.Ok, r.ToString());
        var notice = Db.Queryable<StkInNotice>().Includes(u => u.Entries).First(u => u.EsBillNo == "PO001");
        // A notice pulled from a purchase order gets bill type CGDD, and its supplier is the local
        // BdSupplier with number S001.
        Assert.Equal(("CGDD", Db.Queryable<BdSupplier>().First(u => u.EsNumber == "S001").Id), (notice.BillType, notice.SupplierId.Value));
        // Lines ordered by Seq carry the ERP quantities 3 and 4 from PO001.
        Assert.Equal([3m, 4m], notice.Entries.OrderBy(u => u.Seq).Select(u => u.Qty));
        Assert.Equal(2, notice.Entries.Select(u => u.EsEntryId).Distinct().Count());
        // Pulling the same orders again updates the existing notice instead of adding one.
        Assert.Contains("PO001 拉取完成[更新]", (await Sync("pull", "NewPurPurchaseOrder")).Result.ToString());

        // the references are looked up by their own numbers, and a pull by number takes that bill only
        var po2 = Db.Queryable<StkInNotice>().Includes(u => u.Entries).First(u => u.EsBillNo == "PO002");
        Assert.Equal(Db.Queryable<BdSupplier>().First(u => u.EsNumber == "S002").Id, po2.SupplierId);
        // The line's owner comes from the receiving organisation number "200" through BdOwner.
        // Nothing in this test pulls BdOwner, so it must come through the reference.
        Assert.Equal(Db.Queryable<BdOwner>().First(u => u.EsNumber == "200").Id, po2.Entries.Single().OwnerId);
        // With a bill number given, only PO002 appears in the result.
        var one = (await Sync("pull", "NewPurPurchaseOrder", "PO002")).Result.ToString();
        Assert.Contains("PO002 拉取完成[更新]", one);
        Assert.DoesNotContain("PO001", one);
    }

    /// <summary>A pulled count bill takes the materials of its ERP scheme's range as its limits.</summary>
    [Fact]
    public async Task StockCountPullTakesTheSchemeMaterialRange()
    {
        await Setup();
        Assert.True((await Sync("pull", "BdMaterial")).Ok);
        var r = await Sync("pull", "StkStockCountInputPull");
        Assert.True(r.Ok, r.ToString());
        var count = Db.Queryable<StkStockCount>().First(u => u.EsBillNo == "PD001");
        // Material limits share the Id of the count bill header, one row per material.
        var materials = Db.Queryable<StkStockCountMaterialEntry>().Where(u => u.Id == count.Id).ToList().Select(u => u.MaterialId);
        // Both M001 and M002 lie in the scheme's range, so both ids are expected, compared after
        // ordering.
        Assert.Equal(Db.Queryable<BdMaterial>().Where(u => u.EsNumber == "M001" || u.EsNumber == "M002").ToList().Select(u => u.Id).Order(), materials.Order());
    }

    /// <summary>The stock pull keeps the base quantity of a stock row with the base unit.</summary>
    [Fact]
    public async Task InventoryPullKeepsTheBaseQuantityInTheBaseUnit()
    {
        await Setup();
        // Warehouses first, because the stock row's organisations are looked up by number.
        Assert.True((await Sync("pull", "BdWarehouse")).Ok);
        Assert.True((await Sync("pull", "BdMaterial")).Ok);
        var r = await Sync("pull", "StkInventory");
        Assert.Contains("CK01 拉取完成", r.Result.ToString());
        // Each stock row becomes an adjustment whose EsBillNo is the ERP stock number CK01, with
        // one line.
        var line = Db.Queryable<StkAdjustment>().Includes(u => u.Entries).First(u => u.EsBillNo == "CK01").Entries.Single();
        Assert.Equal((24m, Db.Queryable<BdUnit>().First(u => u.EsNumber == "kg").Id), (line.Qty, line.UnitId));
    }

    /// <summary>A pushed purchase return request is marked pushed and is not sent again.</summary>
    [Fact]
    public async Task PurchaseReturnRequestIsPushedOnce()
    {
        await Setup();
        Assert.True((await Sync("pull", "BdWhArea")).Ok);
        Assert.True((await Sync("pull", "BdMaterial")).Ok);
        // A push setting mapping only the date; the service builds the rest of the PUR_MRAPP bill.
        var r = await app.PostAsync("esSyncPushSetting/add", new JsonObject
        { ["number"] = "PurMrapp", ["esType"] = "K3Cloud", ["esBizKey"] = "PUR_MRAPP", ["entries"] = new JsonArray(Map("FDate", "Bill.Date")) });
        Assert.True(r.Ok, r.ToString());
        var area = Db.Queryable<BdWhArea>().First(u => u.EsId == "4001");
        var loc = Db.Queryable<BdWhLoc>().First(u => u.WhAreaId == area.Id);
        var material = Db.Queryable<BdMaterial>().First(u => u.EsNumber == "M001");
        // Ids come from the Yitter generator, and the entry uses id + 1 as its EntryId.
        var id = Yitter.IdGenerator.YitIdHelper.NextId();
        // Inserted approved, with PushFlag.No and an ApproveTime, which is what the push selects
        // on.
        Db.Insertable(new ProjPurMrapp { Id = id, BillNo = "TL" + id, BillType = "CGTL", Date = DateTime.Today, WarehouseId = area.WarehouseId,
            DocumentStatus = DocumentStatus.Approved, PushFlag = PushFlag.No, ApproveTime = DateTime.Now }).ExecuteCommand();
        // The return request's line is stored as a StkTransferEntry under the request's Id, with
        // source and destination both set to the pulled area and its location.
        Db.Insertable(new StkTransferEntry { EntryId = id + 1, Id = id, Seq = 1, MaterialId = material.Id, UnitId = material.UnitId, Qty = 2,
            SrcWhAreaId = area.Id, SrcWhLocId = loc.Id, DestWhAreaId = area.Id, DestWhLocId = loc.Id }).ExecuteCommand();

        Assert.Contains($"TL{id} 推送成功", (await Sync("push", "PurMrapp", "TL" + id)).Result.ToString());
        Assert.Equal(PushFlag.Full, Db.Queryable<ProjPurMrapp>().First(u => u.Id == id).PushFlag);
        // Once Full, the same bill number finds nothing to push.
        Assert.Contains("没有需要推送的数据", (await Sync("push", "PurMrapp", "TL" + id)).Result.ToString());
    }

    /// <summary>A feed bill made from an open out notice is pushed once the notice's lines are handed over, with the notice's lines;
    /// one from a manually closed notice is held back.</summary>
    [Fact]
    public async Task FeedPushWaitsForTheHandoverAndSkipsAClosedNotice()
    {
        await Setup();
        var r = await app.PostAsync("esSyncPushSetting/add", new JsonObject
        { ["number"] = "PrdFeedMtrlPush", ["esType"] = "K3Cloud", ["esBizKey"] = "PRD_FeedMtrl",
          ["entries"] = new JsonArray(Map("FDate", "Bill.Date"), Map("[FEntity].FActualQty", "OutNoticeEntry.OutQty")) });
        Assert.True(r.Ok, r.ToString());
        long noticeId = Yitter.IdGenerator.YitIdHelper.NextId(), id = noticeId + 10;
        Db.Insertable(new StkOutNotice { Id = noticeId, BillNo = "TZ" + noticeId, BillType = "SCBLTZD", DocumentStatus = DocumentStatus.Approved }).ExecuteCommand();
        // HandoverQty 4 is below Qty 5, so the lines are not yet handed over and the first push
        // finds nothing.
        Db.Insertable(new StkOutNoticeEntry { EntryId = noticeId + 1, Id = noticeId, Seq = 1, Qty = 5, OutQty = 5, HandoverQty = 4 }).ExecuteCommand();
        Db.Insertable(new StkOutStock { Id = id, BillNo = "BL" + id, BillType = "SCBLD", Date = DateTime.Today, DocumentStatus = DocumentStatus.Approved, ApproveTime = DateTime.Now }).ExecuteCommand();
        // The feed line points back to the notice through SrcBillKey, SrcBillId and SrcBillNo;
        // this link is how the push finds the notice's lines.
        Db.Insertable(new StkOutStockEntry { EntryId = id + 1, Id = id, Seq = 1, Qty = 5, SrcBillKey = nameof(StkOutNotice), SrcBillId = noticeId, SrcBillNo = "TZ" + noticeId }).ExecuteCommand();

        Assert.Contains("没有需要推送的数据", (await Sync("push", "PrdFeedMtrlPush", "BL" + id)).Result.ToString());
        // Raising HandoverQty to the full 5 releases the bill.
        Db.Updateable<StkOutNoticeEntry>().SetColumns(u => u.HandoverQty == 5).Where(u => u.EntryId == noticeId + 1).ExecuteCommand();
        Assert.Contains($"BL{id} 推送成功", (await Sync("push", "PrdFeedMtrlPush", "BL" + id)).Result.ToString());
        var bill = Db.Queryable<StkOutStock>().First(u => u.Id == id);
        Assert.Equal(PushFlag.Full, bill.PushFlag);
        // FActualQty equals the notice line's OutQty of 5.
        Assert.Equal(5m, (decimal)K3CloudStore.Shared.View("PRD_FeedMtrl", new() { ["Number"] = bill.EsBillNo }).SelectToken("Result.Result.FEntity[0].FActualQty"));
        // The source notice is marked Full as well.
        Assert.Equal(PushFlag.Full, Db.Queryable<StkOutNotice>().First(u => u.Id == noticeId).PushFlag);

        Db.Updateable<StkOutNotice>().SetColumns(u => u.Status == StkOutNoticeStatus.ManualClose).Where(u => u.Id == noticeId).ExecuteCommand();
        // Resetting the bill's flag to No isolates the effect of the closed notice: the bill would
        // otherwise be selectable again.
        Db.Updateable<StkOutStock>().SetColumns(u => u.PushFlag == PushFlag.No).Where(u => u.Id == id).ExecuteCommand();
        Assert.Contains("没有需要推送的数据", (await Sync("push", "PrdFeedMtrlPush", "BL" + id)).Result.ToString());
    }

    /// <summary>A misc delivery made from an open out notice is pushed with the notice's lines; one from a manually closed notice is held back.</summary>
    [Fact]
    public async Task MisDeliveryFromAnOpenNoticeIsPushed()
    {
        await Setup();
        var r = await app.PostAsync("esSyncPushSetting/add", new JsonObject
        { ["number"] = "StkMisDeliveryPush", ["esType"] = "K3Cloud", ["esBizKey"] = "STK_MisDelivery",
          ["entries"] = new JsonArray(Map("FDate", "Bill.Date"), Map("[FEntity].FQty", "OutNoticeEntry.OutQty")) });
        Assert.True(r.Ok, r.ToString());
        long noticeId = Yitter.IdGenerator.YitIdHelper.NextId(), id = noticeId + 10;
        Db.Insertable(new StkOutNotice { Id = noticeId, BillNo = "TZ" + noticeId, BillType = "QTCKTZD", DocumentStatus = DocumentStatus.Approved }).ExecuteCommand();
        // Unlike the feed case, no HandoverQty is set, and the first push still succeeds.
        Db.Insertable(new StkOutNoticeEntry { EntryId = noticeId + 1, Id = noticeId, Seq = 1, Qty = 5, OutQty = 5 }).ExecuteCommand();
        Db.Insertable(new StkOutStock { Id = id, BillNo = "CK" + id, BillType = "QTCKD", Date = DateTime.Today, DocumentStatus = DocumentStatus.Approved, ApproveTime = DateTime.Now }).ExecuteCommand();
        Db.Insertable(new StkOutStockEntry { EntryId = id + 1, Id = id, Seq = 1, Qty = 5, SrcBillKey = nameof(StkOutNotice), SrcBillId = noticeId, SrcBillNo = "TZ" + noticeId }).ExecuteCommand();

        Assert.Contains($"CK{id} 推送成功", (await Sync("push", "StkMisDeliveryPush", "CK" + id)).Result.ToString());
        var bill = Db.Queryable<StkOutStock>().First(u => u.Id == id);
        Assert.Equal(PushFlag.Full, bill.PushFlag);
        // FQty equals the notice line's OutQty of 5.
        Assert.Equal(5m, (decimal)K3CloudStore.Shared.View("STK_MisDelivery", new() { ["Number"] = bill.EsBillNo }).SelectToken("Result.Result.FEntity[0].FQty"));
        Assert.Equal(PushFlag.Full, Db.Queryable<StkOutNotice>().First(u => u.Id == noticeId).PushFlag);

        Db.Updateable<StkOutNotice>().SetColumns(u => u.Status == StkOutNoticeStatus.ManualClose).Where(u => u.Id == noticeId).ExecuteCommand();
        Db.Updateable<StkOutStock>().SetColumns(u => u.PushFlag == PushFlag.No).Where(u => u.Id == id).ExecuteCommand();
        // A manually closed notice holds the delivery back even with its flag reset to No.
        Assert.Contains("没有需要推送的数据", (await Sync("push", "StkMisDeliveryPush", "CK" + id)).Result.ToString());
    }

    /// <summary>A production inbound bill made from an approved in-notice is pushed with the notice's lines and marked pushed.</summary>
    [Fact]
    public async Task InStockFromANoticeIsPushed()
    {
        await Setup();
        var r = await app.PostAsync("esSyncPushSetting/add", new JsonObject
        { ["number"] = "PrdInStockPush", ["esType"] = "K3Cloud", ["esBizKey"] = "PRD_INSTOCK",
          ["entries"] = new JsonArray(Map("FDate", "Bill.Date"), Map("[FEntity].FRealQty", "InNoticeEntry.Qty")) });
        Assert.True(r.Ok, r.ToString());
        long noticeId = Yitter.IdGenerator.YitIdHelper.NextId(), id = noticeId + 10;
        Db.Insertable(new StkInNotice { Id = noticeId, BillNo = "RT" + noticeId, BillType = "SCRKTZD", DocumentStatus = DocumentStatus.Approved }).ExecuteCommand();
        Db.Insertable(new StkInNoticeEntry { EntryId = noticeId + 1, Id = noticeId, Seq = 1, Qty = 4 }).ExecuteCommand();
        Db.Insertable(new StkInStock { Id = id, BillNo = "RK" + id, BillType = "SCRKD", Date = DateTime.Today, DocumentStatus = DocumentStatus.Approved, ApproveTime = DateTime.Now }).ExecuteCommand();
        // The inbound line links to the in-notice through the same three source fields as the
        // out-stock lines.
        Db.Insertable(new StkInStockEntry { EntryId = id + 1, Id = id, Seq = 1, Qty = 4, SrcBillKey = nameof(StkInNotice), SrcBillId = noticeId, SrcBillNo = "RT" + noticeId }).ExecuteCommand();

        Assert.Contains($"RK{id} 推送成功", (await Sync("push", "PrdInStockPush", "RK" + id)).Result.ToString());
        var bill = Db.Queryable<StkInStock>().First(u => u.Id == id);
        Assert.Equal(PushFlag.Full, bill.PushFlag);
    }

    [Fact]
    public async Task UnknownServiceMissingArgumentAndDuplicateSettingAreRefused()
    {
        await Setup();
        // An unknown setting number is refused with Es1001.
        Assert.Contains("Es1001", (await Sync("pull", "NoSuchSetting")).Message);
        // An empty EsType is refused with Es1000.
        Assert.Contains("Es1000", (await app.GetAsync("externalSync/push", new { tenantName = "", EsType = "", SettingNumber = "X" })).Message);
        var r = await app.PostAsync("esSyncPullSetting/add", new { number = "BdUnit", esType = "K3Cloud" });
        // Adding a setting under an existing number is refused with BaseBd1002; Setup has already
        // made BdUnit.
        Assert.Contains("BaseBd1002", r.Message);
    }

    [Fact]
    public async Task NsWarehousesAreKeptAsBasicData()
    {
        Assert.True((await app.PostAsync("bdNSWarehouse/add", new { number = "NSW1", name = "NS 仓", esNumber = "W1" })).Ok);
        // The same duplicate-number code applies to NS warehouses.
        Assert.Contains("BaseBd1002", (await app.PostAsync("bdNSWarehouse/add", new { number = "NSW1", name = "again" })).Message);
    }

    /// <summary>The production machine interface: a machine posts a test result for a barcode and gets back a code; every call is logged.</summary>
    [Fact]
    public async Task MachineInterfaceBindsKnownBarcodesAndRefusesTheRest()
    {
        // Only SN-P7-1 exists as a barcode; SN-P7-X does not.
        Db.Insertable(new BdBarcode { Id = Yitter.IdGenerator.YitIdHelper.NextId(), Barcode = "SN-P7-1", Qty = 1 }).ExecuteCommand();
        // Sends the raw request with the token in an access_token header and returns the response
        // body as plain text. A null token leaves the header out.
        async Task<string> Post(string action, string sn, string result, string token = "EQ-01")
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "/api/v1/production/" + action) { Content = JsonContent.Create(new { sn, result, grade = "A" }) };
            if (token != null) request.Headers.Add("access_token", token);
            return await (await app.Client.SendAsync(request)).Content.ReadAsStringAsync();
        }

        // The four calls, in this order, exercise a known barcode, an unknown barcode, an invalid
        // result value and a missing token.
        Assert.Equal("M0001", await Post("machineInterface1", "SN-P7-1", "OK"));
        Assert.Equal("M00203", await Post("machineInterface1", "SN-P7-X", "OK"));
        Assert.Equal("M00214", await Post("machineInterface", "SN-P7-1", "MAYBE"));
        Assert.Equal("M00214", await Post("machineInterface", "SN-P7-1", "OK", token: null));

        // The grade "A" sent with the request is stored on the bind record for the barcode.
        Assert.Equal("A", Db.Queryable<PrdCellBindRecord>().First(u => u.Sn == "SN-P7-1").Grade);
        // Filtered by the SN-P7 prefix and ordered by RequestTime, so the logs line up with the
        // four calls above.
        var logs = Db.Queryable<SysProductionMachineInterfaceLog>().Where(u => u.Sn.StartsWith("SN-P7")).OrderBy(u => u.RequestTime).ToList();
        Assert.Equal(["M0001", "M00203", "M00214", "M00214"], logs.Select(u => u.ResponseCode));
        Assert.Equal(["操作成功", "条形码不存在", "测试结果无效", "设备凭证为空"], logs.Select(u => u.ErrorMessage));
        // the engineering screen of the log
        var page = await app.PostAsync("engProductionMachineInterfaceLog/page", new { interfaceName = "machineInterface1", page = 1, pageSize = 50 });
        Assert.True(page.Ok, page.ToString());
        // Filtering by interfaceName keeps only the two machineInterface1 calls.
        Assert.Equal(["M0001", "M00203"], page.Result["items"].AsArray().Where(u => ((string)u["sn"]).StartsWith("SN-P7")).Select(u => (string)u["responseCode"]).Order());
    }

    [Fact]
    public async Task MachineInterfaceTakesAPassedBarcodeAtTheNextOperationsStation()
    {
        var d = new Production.ProdData(app);
        var (mi, e10, _) = await d.AuditedMi(app, 1);
        // Each of the two operations gets a station whose access token is "TOK" plus the operation
        // id; the token is how a call is tied to a station.
        foreach (var oper in new[] { d.Oper10, d.Oper20 })
            Db.Insertable(new EngOperEquipmentEntry { Id = oper, EntryId = Production.ProdData.NewId(), Seq = 1, EquipmentId = d.Add(new EngEquipment { Number = "EQ" + oper, Name = "站", AccessToken = "TOK" + oper }) }).ExecuteCommand();
        var sn = "SN-MI-" + d.Key;
        // The barcode starts at operation 10, linked by its source fields to the audited bill.
        d.Add(new BdBarcode { Barcode = sn, Qty = 1, SrcBillKey = "PrdMi", SrcBillId = mi, CurOperNo = 10, OperReportMiEntryId = e10 });
        // Posts PASS from the operation 10 station and then from the operation 20 station; each
        // call must succeed at the operation that is next for the barcode.
        foreach (var oper in new[] { d.Oper10, d.Oper20 })
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "/api/v1/production/machineInterface") { Content = JsonContent.Create(new { sn, result = "PASS" }) };
            request.Headers.Add("access_token", "TOK" + oper);
            Assert.Equal("M0001", await (await app.Client.SendAsync(request)).Content.ReadAsStringAsync());
        }
        // After both stations pass it, the barcode is finished.
        Assert.True(Db.Queryable<BdBarcode>().First(u => u.Barcode == sn).IsFinished);
    }

    /// <summary>Two audited adjustments of type QTRKD on pulled basic data, and the push setting that maps them to STK_MISCELLANEOUS.</summary>
    private async Task<(string, string)> AuditedAdjustments()
    {
        await Setup();
        // The area and material pulls must come first, because the bills are built from them
        // below.
        Assert.True((await Sync("pull", "BdWhArea")).Ok);
        Assert.True((await Sync("pull", "BdMaterial")).Ok);
        // The same gate as Setup makes checking and adding this push setting atomic, since several
        // tests call this helper.
        await Once.WaitAsync();
        try
        {
            if (!Db.Queryable<EsSyncPushSetting>().Any(u => u.Number == "StkMiscellaneousPush"))
            {
                var entries = new JsonArray(
                    Map("FDate", "Bill.Date"), Map("FStockOrgId.FNumber", "Bill_Warehouse.EsNumber"), Map("FBillTypeID.FNumber", "", "QTRKD01_SYS"),
                    Map("[FEntity].FMaterialId.FNumber", "Entry_Material.EsNumber"), Map("[FEntity].FStockId.FNumber", "Entry_WhArea.EsNumber"),
                    Map("[FEntity].FQty", "Entry.Qty"));
                var r = await app.PostAsync("esSyncPushSetting/add", new JsonObject
                { ["number"] = "StkMiscellaneousPush", ["esType"] = "K3Cloud", ["esBizKey"] = "STK_MISCELLANEOUS", ["entries"] = entries });
                Assert.True(r.Ok, r.ToString());
            }
        }
        finally { Once.Release(); }

        var area = Db.Queryable<BdWhArea>().First(u => u.EsId == "4001");
        var loc = Db.Queryable<BdWhLoc>().First(u => u.WhAreaId == area.Id);
        var material = Db.Queryable<BdMaterial>().First(u => u.EsNumber == "M001");
        var numbers = new List<string>();
        // Two bills with quantities 5 and 6, each with one line in the pulled area and its first
        // location.
        for (var i = 0; i < 2; i++)
        {
            var id = Yitter.IdGenerator.YitIdHelper.NextId();
            numbers.Add("TZ" + id);
            Db.Insertable(new StkAdjustment
            {
                Id = id, BillNo = "TZ" + id, BillType = "QTRKD", Date = DateTime.Today, WarehouseId = area.WarehouseId,
                DocumentStatus = DocumentStatus.Approved, PushFlag = PushFlag.No, ApproveTime = DateTime.Now
            }).ExecuteCommand();
            Db.Insertable(new StkAdjustmentEntry
            {
                EntryId = id + 1, Id = id, Seq = 1, MaterialId = material.Id, UnitId = material.UnitId, Qty = 5 + i, WhAreaId = area.Id, WhLocId = loc.Id
            }).ExecuteCommand();
        }
        // Returned in insertion order, so the first is pushed by number and the second is left for
        // the timed push.
        return (numbers[0], numbers[1]);
    }

    /// <summary>
    /// Collects the message of every item on one log page.
    /// </summary>
    private static List<string> Messages(Envelope page) => page.Result["items"].AsArray().Select(u => (string)u["message"]).ToList();

    /// <summary>
    /// Builds a push-setting entry; note the ERP field comes first, the reverse of Entry.
    /// </summary>
    private static JsonObject Map(string es, string local, string defaultValue = "") =>
        new() { ["esFieldName"] = es, ["localFieldName"] = local, ["defaultValue"] = defaultValue };
}
