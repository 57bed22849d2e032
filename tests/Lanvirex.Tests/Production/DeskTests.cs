/*
 * Drives the shop-floor desk endpoints through the in-process app, then checks both their error
 * messages and the rows they leave behind. Each test builds its own data with ProdData and usually
 * adds an audited production order with operations 10 and 20. It then calls the endpoints in the
 * order the floor uses them: dispatch, start work, report and query. Between calls it reads or
 * updates rows directly through ProdData.Db, either to set switches on an order line before a call
 * or to check quantities after one. The Key suffix keeps each test's numbers distinct, so the
 * tests can share the AppFactory fixture and one database.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Production;

/// <summary>The inspection-pass and cell-binding desks on the shop floor.</summary>
public class DeskTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task InspectPassReportsOkAndNgRowsOfACheckStation()
    {
        var d = new ProdData(app);
        var (mi, e10, _) = await d.AuditedMi(app, 10);
        // The OK/NG rules checked below apply once operation 10's order line is marked as a
        // check-pass station, so this update has to come before the posts.
        d.Db.Updateable<PrdMiEntry>().SetColumns(u => u.IsCheckPassStation == true).Where(u => u.EntryId == e10).ExecuteCommand();
        var reason = new { id = d.Add(new QmDefectReason { Number = "DR" + d.Key, Name = "虚焊" }), name = "虚焊" };
        // Builds one report row against operation 10. Passing withReason as false sends null
        // defect reasons, which the NG case below must reject.
        object Row(string okNg, decimal qty, bool withReason = true) => new { miId = mi, miEntryId = e10, okNg, qualifiedQty = qty, defectReasons = withReason ? new[] { reason } : null };

        // A value other than OK or NG, a missing value and an NG row without reasons each fail
        // with their own message, and nothing is reported.
        Assert.Contains("只能填写OK或NG", (await app.PostAsync("prdInspectPass/finishWork", new { reportEmpId = d.Employee, finishWorkInfos = new[] { Row("MAYBE", 1) } })).Message);
        Assert.Contains("要求录入OK/NG", (await app.PostAsync("prdInspectPass/finishWork", new { reportEmpId = d.Employee, finishWorkInfos = new[] { Row(null, 1) } })).Message);
        Assert.Contains("不良原因必填", (await app.PostAsync("prdInspectPass/finishWork", new { reportEmpId = d.Employee, finishWorkInfos = new[] { Row("NG", 1, false) } })).Message);

        // The row value " ok " is accepted, so the value is trimmed and matched without regard to
        // case.
        var r = await app.PostAsync("prdInspectPass/finishWork", new { reportEmpId = d.Employee, finishWorkInfos = new[] { Row(" ok ", 3), Row("NG", 1) } });
        Assert.True(r.Ok, r.ToString());
        var entry = d.Entry(e10);
        // Both rows add to the finished quantity (3 + 1 = 4), while only the NG row adds its 1 to
        // the unqualified quantity.
        Assert.Equal((4m, 1m), (entry.FinishQty, entry.UnqualifiedQty));
    }

    [Fact]
    public async Task CellBindChecksTheLatestGradeOfTheRawCell()
    {
        var d = new ProdData(app);
        var sn = "CELL" + d.Key;
        // The barcode row exists but has no binding record yet, so the first validation fails
        // because there is no latest test record.
        d.Add(new BdBarcode { Barcode = sn, MaterialId = d.Part, UnitId = d.Unit, Qty = 1 });
        Assert.Contains("未找到最新检测记录", (await app.GetAsync("prdCellBind/validateRawMaterialBarcode", new { scanCode = sn })).Message);
        // Two records for the same SN: grade B from a day ago, then grade A now. The checks below
        // compare against the newer A record only.
        d.Add(new PrdCellBindRecord { Sn = sn, Grade = "B", CreateTime = DateTime.Now.AddDays(-1) });
        d.Add(new PrdCellBindRecord { Sn = sn, Grade = "A", Result = "OK", BatchCode = "LOT1", CreateTime = DateTime.Now });

        // A trailing space on the code and " a" as the grade still pass, so both are trimmed and
        // the grade is matched without regard to case. The reply carries the stored code, grade
        // and batch of the latest record.
        var ok = await app.GetAsync("prdCellBind/validateRawMaterialBarcode", new { scanCode = sn + " ", currentGrade = " a" });
        Assert.True(ok.Ok, ok.ToString());
        Assert.Equal((sn, "A", "LOT1"), ((string)ok.Result["scanCode"], (string)ok.Result["grade"], (string)ok.Result["batchCode"]));
        // B matches the older record but not the latest one, so binding is refused.
        Assert.Equal("品级不一致，不允许绑定", (await app.GetAsync("prdCellBind/validateRawMaterialBarcode", new { scanCode = sn, currentGrade = "B" })).Message);
        // A code with no barcode row fails before any grade is looked at.
        Assert.Contains("不存在", (await app.GetAsync("prdCellBind/validateRawMaterialBarcode", new { scanCode = "NOPE" + d.Key })).Message);
    }
    [Fact]
    public async Task DispatchQueryAndColourBoxChecksListWhatWasDone()
    {
        var d = new ProdData(app);
        var (mi, e10, _) = await d.AuditedMi(app, 10);
        var bill = d.Db.Queryable<PrdMi>().First(u => u.Id == mi).BillNo;
        // Builds a custom page request with a single Equals condition. Fields named Entries_X come
        // from the order lines and are returned camel-cased as entries_X.
        object Query(string field, object value, params string[] fields) => new { page = 1, pageSize = 50, fieldNames = fields, conditions = new[] { new { fieldName = field, op = "Equals", value } } };
        var orders = await app.PostAsync("prdMiDispatchQuery/customQueryPage", Query("BillNo", bill, "BillNo", "Entries_OperNo", "Entries_OperQty"));
        Assert.True(orders.Ok, orders.ToString());
        // The reply has one row per order line, so both operations of the audited order appear,
        // sorted here as 10 and 20.
        Assert.Equal([10, 20], orders.Result["items"].AsArray().Select(u => u["entries_OperNo"].GetValue<int>()).Order());

        var box = d.Add(new BdBarcode { Barcode = "CB" + d.Key, MaterialId = d.Product, UnitId = d.Unit, Qty = 1 });
        foreach (var code in new[] { "BOX1", "BOX2" }) // rows of the signed-in tenant
            d.Add(new PrdColorBoxCheckRecord { TenantId = 1300000000001, BarcodeId = box, BarcodeCode = "CB" + d.Key, BoxBarcodeCode = code + d.Key, VerificationTime = DateTime.Now });
        // No condition is sent, so the reply is filtered here to this test's colour-box barcode
        // before the box codes are compared.
        var checks = await app.PostAsync("prdColorBoxCheckService/customQueryPage", new { page = 1, pageSize = 50, fieldNames = new[] { "BarcodeEntityBarcode", "BoxBarcodeCode" } });
        Assert.True(checks.Ok, checks.ToString());
        Assert.Equal(["BOX1" + d.Key, "BOX2" + d.Key], checks.Result["items"].AsArray().Where(u => (string)u["barcodeEntityBarcode"] == "CB" + d.Key).Select(u => (string)u["boxBarcodeCode"]).Order());
    }

    [Fact]
    public async Task DispatchListShowsWhoStartedEachDispatchAndTheirLastReport()
    {
        var d = new ProdData(app);
        var (mi, e10, _) = await d.AuditedMi(app, 10);
        var second = d.Add(new BdEmployee { Number = "F" + d.Key, Name = "李四" });
        // Sends two dispatch lines of 5 each for operation 10 with the same operator, which leaves
        // two dispatch rows for the entry.
        Assert.True((await app.PostAsync("prdDispatch/dispatch", new[] { new { id = mi, entryId = e10, dispatchDate1 = d.DispatchLine(5), dispatchDate2 = d.DispatchLine(5) } })).Ok);
        // The rows are sorted in memory by bill number, so the first dispatch is started by
        // ProdData's employee and the second by the employee added above.
        var dispatches = d.Db.Queryable<PrdDispatch>().Where(u => u.MiEntryId == e10).ToList().OrderBy(u => u.BillNo).ToList();
        foreach (var (dispatch, emp) in dispatches.Zip([d.Employee, second]))
            Assert.Equal("开工成功", (string)(await app.PostAsync("prdInspectPass/startWork", new { startTime = DateTime.Now, startWorkInfos = new[] { new { dispatchId = dispatch.Id, operEmpId = emp } } })).Result);
        // Only the first dispatch reports, with 2 qualified and isLastReport set, so the two
        // listed rows differ in their report state.
        Assert.True((await app.PostAsync("prdInspectPass/finishWork", new { reportEmpId = d.Employee, finishWorkInfos = new[] { new { dispatchId = dispatches[0].Id, qualifiedQty = 2m, isLastReport = true } } })).Ok);

        var bill = d.Db.Queryable<PrdMi>().First(u => u.Id == mi).BillNo;
        var rows = (await app.PostAsync("prdInspectPass/queryDispatchList", new { page = 1, pageSize = 50, queryFields = new[] { bill } })).Result["items"].AsArray();
        // Each row is flattened to "bill:operator number:isLastReport:qualified" and then sorted.
        // The dispatch with no report still shows the employee who started it, with False and 0.
        Assert.Equal([$"{dispatches[0].BillNo}:E{d.Key}:True:2", $"{dispatches[1].BillNo}:F{d.Key}:False:0"],
            rows.Select(u => $"{u["dispatchBillNo"]}:{u["operEmp"]["number"]}:{(bool)u["isLastReport"]}:{(decimal)u["qualifiedQty"]:0}").Order());
    }

    [Fact]
    public async Task DispatchListGivesARowWithoutReportItsDispatchAndWhatTheFirstOperationMayDo()
    {
        var d = new ProdData(app);
        var (mi, e10, _) = await d.AuditedMi(app, 10);
        // A single dispatch line of 6 for operation 10.
        Assert.True((await app.PostAsync("prdDispatch/dispatch", new[] { new { id = mi, entryId = e10, dispatchDate1 = d.DispatchLine(6) } })).Ok);
        var dispatch = d.Db.Queryable<PrdDispatch>().First(u => u.MiEntryId == e10).Id;
        Assert.Equal("开工成功", (string)(await app.PostAsync("prdInspectPass/startWork", new { startTime = DateTime.Now, startWorkInfos = new[] { new { dispatchId = dispatch, operEmpId = d.Employee } } })).Result);
        var bill = d.Db.Queryable<PrdMi>().First(u => u.Id == mi).BillNo;
        var row = Assert.Single((await app.PostAsync("prdInspectPass/queryDispatchList", new { page = 1, pageSize = 50, queryFields = new[] { bill } })).Result["items"].AsArray());
        // With no report yet, the row still names its dispatch, and canExecQty equals the 6
        // dispatched to this first operation rather than the order's 10.
        Assert.Equal((dispatch, 6m), ((long)row["dispatchId"], (decimal)row["canExecQty"]));
        // a finished order is listed when finished orders are asked for
        d.Db.Updateable<PrdMi>().SetColumns(u => u.ProdStatus == PrdProdStatus.已完工).Where(u => u.Id == mi).ExecuteCommand();
        Assert.Single((await app.PostAsync("prdInspectPass/queryDispatchList", new { page = 1, pageSize = 50, endOperType = 0, queryFields = new[] { bill } })).Result["items"].AsArray());
    }

    [Fact]
    public async Task ALaterOperationWaitsForThePreviousOneOnlyWhenItsLineChecksIt()
    {
        var d = new ProdData(app);
        var (mi, _, e20) = await d.AuditedMi(app, 10);
        // Only operation 20 is dispatched. Operation 10 has reported nothing, so no quantity has
        // passed from it into 20.
        Assert.True((await app.PostAsync("prdDispatch/dispatch", new[] { new { id = mi, entryId = e20, dispatchDate1 = d.DispatchLine(10) } })).Ok);
        var start = new { startTime = DateTime.Now, startWorkInfos = new[] { new { dispatchId = d.Db.Queryable<PrdDispatch>().First(u => u.MiEntryId == e20).Id, operEmpId = d.Employee } } };
        // The first start succeeds because the predecessor check is still off on this order line.
        Assert.Equal("开工成功", (string)(await app.PostAsync("prdInspectPass/startWork", start)).Result);
        // Turning the check on makes the identical start request fail, because operation 10 has
        // passed no quantity on for 20 to start.
        d.Db.Updateable<PrdMiEntry>().SetColumns(u => u.IsPreOperStartCheck == true).Where(u => u.EntryId == e20).ExecuteCommand();
        Assert.Contains("工序[20]没有可开工数量", (await app.PostAsync("prdInspectPass/startWork", start)).Message);
    }
}
