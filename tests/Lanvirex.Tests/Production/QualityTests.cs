/*
 * Covers incoming and follow-up inspection. One test checks IQC submits writing a plan, a report
 * and the receipt quantities, and another shows a plan must be audited before IQC finds it. Others
 * check that cancelling an audited plan leaves it invalid, when re-inspection falls due, and the
 * checks on an MRB judgement. Tests insert receipts, stock, groups and workflow rows through
 * ProdData.Db, call the endpoints, then read the tables back. Some change shared rows, such as the
 * first user's roles or an employee's bound user. Only the MRB test undoes its change, by
 * unbinding the employee at the end.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Qm;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Production;

/// <summary>Incoming inspection (plan, report, receipt quantities), re-inspection logs and the MRB judgement.</summary>
public class QualityTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task IqcSubmitSavesPlanAndReportAndSetsTheReceiptQuantities()
    {
        var d = new ProdData(app);
        var wh = d.Add(new BdWarehouse { Number = "W" + d.Key, Name = "原料仓" });
        var receive = d.Add(new StkReceive { BillNo = "SH" + d.Key });
        var entries = new[] { ProdData.NewId(), ProdData.NewId() };
        // Two receipt lines of 100 each of the part, both tied to purchase order PO{Key}.
        d.Db.Insertable(entries.Select((e, i) => new StkReceiveEntry { EntryId = e, Id = receive, Seq = i + 1, MaterialId = d.Part, NoticeEsBillNo = "PO" + d.Key, Qty = 100 }).ToList()).ExecuteCommand();
        // Builds an IQC submit for one receipt line. isSavePlan also stores an inspection plan,
        // the result and defective quantity set the line's quantities, and the two detail rows are
        // one OK item and one NG item.
        object Submit(long entry, string result, decimal defective) => new
        {
            isSavePlan = true,
            headData = new { billNo = "SH" + d.Key, noticeEsBillNo = "PO" + d.Key, receiveEntryId = entry, materialId = d.Part, warehouseId = wh, inspectMaterialCategoryId = 1, isNew = true, billType = "QTRKSH", iqcResult = result, defectiveQty = defective, samplingQty = 5 },
            detailsData = new[] { new { inspectItemSeq = 1, inspectItem = InspectItem.Appearance, inspectContent = "外观", judgmentResult = "OK" }, new { inspectItemSeq = 2, inspectItem = InspectItem.Size, inspectContent = "尺寸", judgmentResult = "NG" } },
        };

        Assert.Equal("质检成功", (await app.PostAsync("qmIQCInspect/iqcInspectSubmit", Submit(entries[0], "0", 0))).Result.GetValue<string>());
        Assert.Equal("质检成功", (await app.PostAsync("qmIQCInspect/iqcInspectSubmit", Submit(entries[1], "4", 3))).Result.GetValue<string>());
        var lines = d.Db.Queryable<StkReceiveEntry>().Where(u => u.Id == receive).ToList().OrderBy(u => u.Seq).Select(u => (u.CheckQty, u.RefuseQty, u.ReceiveQty));
        Assert.Equal([(100m, 0m, 100m), (100m, 3m, 97m)], lines);
        // Receive entry id 1 does not exist, so the submit fails. The failure comes back as text
        // in the result, not as an error message.
        Assert.StartsWith("质检失败", (await app.PostAsync("qmIQCInspect/iqcInspectSubmit", Submit(1, "0", 0))).Result.GetValue<string>());

        var reports = d.Db.Queryable<QmInspectionReport>().Where(u => u.MaterialId == d.Part).ToList();
        // Sorted by defective quantity, the report with 0 is OK and the report with 3 is MiDle.
        Assert.Equal([IQCResult.OK, IQCResult.MiDle], reports.OrderBy(u => u.DefectiveQty).Select(u => u.IQCResult));
        // The report keeps both detail rows, one per inspected item.
        Assert.Equal(2, d.Db.Queryable<QmInspectionReportEntry>().Count(u => u.Id == reports[0].Id));
        Assert.Equal(2, d.Db.Queryable<QmInspectPlan>().Count(u => u.MaterialId == d.Part)); // the failed submit keeps no plan
        // the report list shows only the warehouses of the user's roles
        object Query() => new { materialNumber = "R" + d.Key, page = 1, pageSize = 50 };
        // Until one of the user's roles covers the warehouse, the report page lists none of these
        // reports.
        Assert.Equal(0, (await app.PostAsync("qmInspectionReport/page", Query())).Result["total"].GetValue<int>());
        var user = d.Db.Queryable<SysUser>().First();
        var role = d.Add(new SysRole { Code = "QC" + d.Key, Name = "质检" });
        // Gives the first user a new role. The role link stays in the database after the test.
        d.Db.Insertable(new SysUserRole { Id = ProdData.NewId(), UserId = user.Id, RoleId = role }).ExecuteCommand();
        Assert.True((await app.PostAsync("stkRoleWhArea/saveRoleWhArea", new { roleId = role, warehouseIds = new[] { wh }, whAreaIds = Array.Empty<long>() })).Ok);
        // Granting the role the warehouse makes both reports and both plans visible.
        Assert.Equal(2, (await app.PostAsync("qmInspectionReport/page", Query())).Result["total"].GetValue<int>());
        Assert.Equal(2, (await app.PostAsync("qmInspectPlan/page", Query())).Result["total"].GetValue<int>());
    }

    [Fact]
    public async Task IqcFindsAGeneralPlanOnceThePlanServiceApprovesIt()
    {
        _ = new ProdData(app);
        // A fresh id used as the category keeps this plan separate from plans made by other tests.
        var category = ProdData.NewId();
        var plan = await app.PostAsync("qmInspectPlan/add", new { inspectMaterialCategoryId = category, entries = new[] { new { seq = 1, inspectMaterialCategoryEntryId = category, inspectContent = "外观" } } });
        Assert.True(plan.Ok, plan.ToString());
        // Looks the plan up by category only, with material and supplier both 0.
        Task<Envelope> Query() => app.GetAsync("qmIQCInspect/inspectPlanEntryQuery", new { materialId = 0, inspectMaterialCategoryId = category, isTaskList = false, supplierId = 0 });
        // A plan that has been added but not audited is not found.
        Assert.Equal("未找到相对应的检验方案", (await Query()).Message);
        Assert.True((await app.PostAsync("qmInspectPlan/audit", new { ids = new[] { plan.Result.GetValue<long>() } })).Result[0]["isSuccess"].GetValue<bool>());
        // After the audit, the query returns the plan's single entry.
        Assert.Equal("外观", (string)Assert.Single((await Query()).Result["entries"].AsArray())["inspectContent"]);
    }

    [Fact]
    public async Task ACancelledPlanIsInvalidNotTemporary()
    {
        _ = new ProdData(app);
        var category = ProdData.NewId();
        var id = (await app.PostAsync("qmInspectPlan/add", new { inspectMaterialCategoryId = category, entries = new[] { new { seq = 1, inspectMaterialCategoryEntryId = category, inspectContent = "外观" } } })).Result.GetValue<long>();
        foreach (var action in new[] { "audit", "unAudit", "cancel" })
            Assert.True((await app.PostAsync("qmInspectPlan/" + action, new { ids = new[] { id } })).Result[0]["isSuccess"].GetValue<bool>(), action);
        var status = (await app.GetAsync("qmInspectPlan/get", new { id })).Result["status"].GetValue<int>();
        Assert.NotEqual((int)QmInspectPlanStatus.TEMPORARY, status);
        Assert.Equal((int)QmInspectPlanStatus.Invalid, status);
    }

    [Fact]
    public async Task ReInspectionIsDueByTheLastLogOrTheBatchDate()
    {
        var d = new ProdData(app);
        // The group carries a 30-day inspection cycle, and moving the part into the group gives
        // the part that cycle.
        var group = d.Add(new BdDataGroup { Number = "G" + d.Key, GroupKey = "BdMaterial", GroupValue = "原料", InspectionCycle = 30 });
        d.Db.Updateable<BdMaterial>().SetColumns(u => u.MaterialGroupId == group).Where(u => u.Id == d.Part).ExecuteCommand();
        var wh = d.Add(new BdWarehouse { Number = "W" + d.Key, Name = "原料仓" });
        var area = d.Add(new BdWhArea { Number = "1D1-100", Name = "待检区", WarehouseId = wh });
        var loc = d.Add(new BdWhLoc { Number = "K" + d.Key, Name = "货位", WarehouseId = wh, WhAreaId = area });
        // Two stocked lots: one named with the key, and one whose batch number reads as a yyyyMMdd
        // date.
        foreach (var lot in new[] { "L1" + d.Key, "20261101" })
            d.Add(new StkInventory { MaterialId = d.Part, BatchNo = lot, WarehouseId = wh, WhAreaId = area, WhLocId = loc, Qty = 10, UnitId = d.Unit });
        var other = d.Add(new BdMaterial { Number = "X" + d.Key, Name = "原料", MaterialGroupId = group });
        // A material in the same group whose lot has neither a date in its batch number nor a log,
        // so no inspection time can be worked out for it.
        d.Add(new StkInventory { MaterialId = other, BatchNo = "NODATE", WarehouseId = wh, WhAreaId = area, WhLocId = loc, Qty = 1, UnitId = d.Unit });
        foreach (var lot in new[] { "L1", "L2" })
        {
            // Logs an inspection today for L1{Key} and L2{Key}. L2{Key} holds no stock, and the
            // due list below has no row for it.
            var add = await app.PostAsync("qmReInspection/addInspectionLog", new { materialId = d.Part, batchNo = lot + d.Key, whAreaId = area, inspectQty = 5, inspectResult = "OK", inspectionTime = DateTime.Today, qtY_OnHand = 50 });
            Assert.True(add.Ok, add.ToString());
        }
        Assert.Contains("无法确定质检时间", (await app.PostAsync("qmReInspection/page", new { materialsId = new[] { other } })).Message);
        var due = await app.PostAsync("qmReInspection/page", new { materialsId = new[] { d.Part } });
        Assert.True(due.Ok, due.ToString());
        // the logged lot counts from today, the other from the date in its batch number
        Assert.Equal([("20261101", "2026-11-30"), ("L1" + d.Key, $"{DateTime.Today.AddDays(29):yyyy-MM-dd}")],
            due.Result["items"].AsArray().Select(u => ((string)u["batchNo"], ((string)u["nextInspectionTime"])[..10])).Order());
        var log = await app.GetAsync("qmReInspection/getInspectionLog", new { materialId = d.Part, batchNo = "L1" + d.Key });
        // L1's log has a single row, dated today in yyyyMMdd form.
        Assert.Equal(DateTime.Today.ToString("yyyyMMdd"), (string)Assert.Single(log.Result.AsArray())["inspectDate"]);
        // An unknown batch gives a null result rather than an error.
        Assert.Null((await app.GetAsync("qmReInspection/getInspectionLog", new { materialId = d.Part, batchNo = "L9" })).Result);
        var page = await app.PostAsync("qmReInspectionLog/page", new { page = 1, pageSize = 50 });
        Assert.True(page.Ok, page.ToString());
        // Log page rows use lotNo; two of them end with this test's key, one for each logged lot.
        Assert.Equal(2, page.Result["items"].AsArray().Count(u => ((string)u["lotNo"]).EndsWith(d.Key)));
    }

    [Fact]
    public async Task MrbJudgementNeedsABoundEmployeeAndIsGivenOnce()
    {
        var d = new ProdData(app);
        var user = d.Db.Queryable<SysUser>().First();
        var flow = d.Add(new QmMrbWorkFlow { BillNo = "MRB" + d.Key });
        // Judging needs an employee bound to the current user. Without one, the call fails before
        // the reviewer list is checked.
        Assert.Equal("当前用户未绑定员工", (await app.PostAsync("qmMbrWorkFlow/judge", new { ids = new[] { flow }, result = 1, comment = "ok" })).Message);
        d.Db.Updateable<BdEmployee>().SetColumns(u => u.BindUserId == user.Id).Where(u => u.Id == d.Employee).ExecuteCommand();
        // Once the employee is bound, the user must also appear on the flow's reviewer list.
        Assert.Equal("当前用户不处于审批流裁决人列表", (await app.PostAsync("qmMbrWorkFlow/judge", new { ids = new[] { flow }, result = 1 })).Message);
        // Makes the first user the flow's only reviewer.
        d.Db.Insertable(new QmMrbWorkFlowJudgeUserEntry { EntryId = ProdData.NewId(), Id = flow, Seq = 1, JudgeUserId = user.Id }).ExecuteCommand();

        var r = await app.PostAsync("qmMbrWorkFlow/judge", new { ids = new[] { flow }, result = 1, comment = "同意" });
        Assert.True(r.Ok, r.ToString());
        // A single report entry records the reviewer and the comment, stored as its memo.
        var entry = Assert.Single(d.Db.Queryable<QmMrbWorkFlowReportEntry>().Where(u => u.Id == flow).ToList());
        Assert.Equal((user.Id, "同意"), (entry.JudgeUserId, entry.Memo));
        // every listed reviewer has judged: the flow waits for the final judgement
        Assert.Equal(JudgeStatus.ToBeConfirmed, d.Db.Queryable<QmMrbWorkFlow>().First(u => u.Id == flow).JudgeStatus);
        // A second judgement by the same user is refused.
        Assert.Equal("当前用户已审核，不允许重复审核", (await app.PostAsync("qmMbrWorkFlow/judge", new { ids = new[] { flow }, result = 1 })).Message);
        // Clears the binding made above, because the employee and user rows are shared with other
        // tests.
        d.Db.Updateable<BdEmployee>().SetColumns(u => u.BindUserId == null).Where(u => u.Id == d.Employee).ExecuteCommand();
    }
}
