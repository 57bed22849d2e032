using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Part5;

/// <summary>The inspection-pass and cell-binding desks on the shop floor.</summary>
public class DeskTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task InspectPassReportsOkAndNgRowsOfACheckStation()
    {
        var d = new ProdData(app);
        var (mi, e10, _) = await d.AuditedMi(app, 10);
        d.Db.Updateable<PrdMiEntry>().SetColumns(u => u.IsCheckPassStation == true).Where(u => u.EntryId == e10).ExecuteCommand();
        var reason = new { id = d.Add(new QmDefectReason { Number = "DR" + d.Key, Name = "虚焊" }), name = "虚焊" };
        object Row(string okNg, decimal qty, bool withReason = true) => new { miId = mi, miEntryId = e10, okNg, qualifiedQty = qty, defectReasons = withReason ? new[] { reason } : null };

        Assert.Contains("只能填写OK或NG", (await app.PostAsync("prdInspectPass/finishWork", new { reportEmpId = d.Employee, finishWorkInfos = new[] { Row("MAYBE", 1) } })).Message);
        Assert.Contains("要求录入OK/NG", (await app.PostAsync("prdInspectPass/finishWork", new { reportEmpId = d.Employee, finishWorkInfos = new[] { Row(null, 1) } })).Message);
        Assert.Contains("不良原因必填", (await app.PostAsync("prdInspectPass/finishWork", new { reportEmpId = d.Employee, finishWorkInfos = new[] { Row("NG", 1, false) } })).Message);

        var r = await app.PostAsync("prdInspectPass/finishWork", new { reportEmpId = d.Employee, finishWorkInfos = new[] { Row(" ok ", 3), Row("NG", 1) } });
        Assert.True(r.Ok, r.ToString());
        var entry = d.Entry(e10);
        Assert.Equal((4m, 1m), (entry.FinishQty, entry.UnqualifiedQty));
    }

    [Fact]
    public async Task CellBindChecksTheLatestGradeOfTheRawCell()
    {
        var d = new ProdData(app);
        var sn = "CELL" + d.Key;
        d.Add(new BdBarcode { Barcode = sn, MaterialId = d.Part, UnitId = d.Unit, Qty = 1 });
        Assert.Contains("未找到最新检测记录", (await app.GetAsync("prdCellBind/validateRawMaterialBarcode", new { scanCode = sn })).Message);
        d.Add(new PrdCellBindRecord { Sn = sn, Grade = "B", CreateTime = DateTime.Now.AddDays(-1) });
        d.Add(new PrdCellBindRecord { Sn = sn, Grade = "A", Result = "OK", BatchCode = "LOT1", CreateTime = DateTime.Now });

        var ok = await app.GetAsync("prdCellBind/validateRawMaterialBarcode", new { scanCode = sn + " ", currentGrade = " a" });
        Assert.True(ok.Ok, ok.ToString());
        Assert.Equal((sn, "A", "LOT1"), ((string)ok.Result["scanCode"], (string)ok.Result["grade"], (string)ok.Result["batchCode"]));
        Assert.Equal("品级不一致，不允许绑定", (await app.GetAsync("prdCellBind/validateRawMaterialBarcode", new { scanCode = sn, currentGrade = "B" })).Message);
        Assert.Contains("不存在", (await app.GetAsync("prdCellBind/validateRawMaterialBarcode", new { scanCode = "NOPE" + d.Key })).Message);
    }
}
