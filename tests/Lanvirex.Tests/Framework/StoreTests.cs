/*
 * Runs jobs whose results depend on how the store loads data. These are a handheld in-stock bill
 * with barcode lines that is then audited, a dispatch list row for an order with no started
 * dispatch, and an inspection page whose rows come back as dictionaries. Data is made through the
 * Stock, Production and Handheld helpers and read back straight from the store.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Qm;
using Lanvirex.Tests.Stock;
using Lanvirex.Tests.Production;
using Lanvirex.Tests.Handheld;
using Xunit;

namespace Lanvirex.Tests.Framework;

/// <summary>Jobs that rest on what the store does: loading nested navigations, missing joined rows, rows mapped into dictionaries.</summary>
public class StoreTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task InStockWithBarcodeLinesFromTheHandheldAuditsAndMovesStock()
    {
        const string key = "StkInNotice_StkInStock";
        var b = new LocalBillData(app);
        var d = b.D;
        var noticeId = await b.Notice(app, "stkInNotice", "QTRKD", 10, 5);
        var tranId = await LocalBillData.Open(app, key);
        // The transaction gets its source notice and then a target joined as area_loc, before a
        // barcode of quantity 6 is scanned.
        Assert.True((await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{noticeId}")).Ok);
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        Assert.True((await LocalBillData.Scan(app, key, tranId, b.Barcode(d.Material, 6))).Ok);
        var submit = await LocalBillData.Submit(app, key, tranId);
        Assert.True(submit.Ok, submit.ToString());
        var bill = d.Db.Queryable<StkInStockEntry>().First(u => u.SrcBillId == noticeId).Id;
        // The barcode line is found by the Id of the in-stock entry made from the notice.
        Assert.True(d.Db.Queryable<StkInStockBarcodeEntry>().Any(u => u.Id == bill));

        await StockData.Audit(app, "stkInStock", bill);
        // Auditing moves the scanned 6 into the location's stock.
        Assert.Equal(6m, d.Stock(d.Material, d.Loc).Qty);
    }

    [Fact]
    public async Task DispatchListShowsAnOrderWithoutDispatchOrEmployee()
    {
        var d = new ProdData(app);
        var (mi, e10, _) = await d.AuditedMi(app, 5);
        // dispatched, not started: no running dispatch joins, so neither does its employee
        Assert.True((await app.PostAsync("prdDispatch/dispatch", new[] { new { id = mi, entryId = e10, dispatchDate1 = d.DispatchLine(5) } })).Ok);
        var r = await app.PostAsync("prdInspectPass/queryDispatchList", new { page = 1, pageSize = 500, endOperType = 1 });
        Assert.True(r.Ok, r.ToString());
        var row = Assert.Single(r.Result["items"].AsArray(), u => (long)u["miId"] == mi);
        // The row still appears, and the missing employee comes back with id 0 instead of dropping
        // the row.
        Assert.Equal(0L, (long)row["operEmp"]["id"]);
    }

    [Fact]
    public async Task PagesOfDictionaryRowsHoldTheColumns()
    {
        var d = new ProdData(app);
        var no = "IQC" + d.Key;
        d.Add(new QmInspectPlan { BillNo = no, MaterialId = d.Part, TenantId = 1300000000001 });
        var r = await app.PostAsync("qmIQCInspect/page", new { page = 1, pageSize = 500 });
        Assert.True(r.Ok, r.ToString());
        // Keys are matched ignoring case because dictionary rows do not fix the casing of column
        // names.
        var row = Assert.Single(r.Result["items"].AsArray(), u => (string)u.AsObject().FirstOrDefault(p => p.Key.Equals("billNo", StringComparison.OrdinalIgnoreCase)).Value == no);
        Assert.Equal(d.Part, (long)row.AsObject().First(p => p.Key.Equals("materialId", StringComparison.OrdinalIgnoreCase)).Value);
    }
}
