using Lanvirex.Core.Entity;
using Xunit;

namespace Lanvirex.Tests.Part9;

/// <summary>Handheld local bills: pick a source bill of the program, scan barcodes onto its lines, submit the target bill.</summary>
public class LocalBillTests(AppFactory app) : IClassFixture<AppFactory>
{
    private const string InNoticeInStock = "StkInNotice_StkInStock";

    [Fact]
    public async Task InNoticeBarcodesBecomeAnInStock()
    {
        var b = new LocalBillData(app);
        var d = b.D;
        var noticeId = await b.Notice(app, "stkInNotice", "QTRKD", 10, 5);
        var tranId = await LocalBillData.Open(app, InNoticeInStock);
        var list = await app.PostAsync("pdaModel/lookupQuery", new { key = InNoticeInStock, tranId, lookupKey = "SourceInfo", lookupValue = "" });
        Assert.Contains(list.Result.AsArray(), r => (string)r["key"] == $"{noticeId}");
        var source = await LocalBillData.Select(app, InNoticeInStock, tranId, "SourceInfo", $"{noticeId}");
        Assert.True(source.Ok, source.ToString());
        var stock = await LocalBillData.Select(app, InNoticeInStock, tranId, "Stock", $"{d.Area}_{d.Loc}");
        Assert.True(stock.Ok, stock.ToString());
        var s1 = await LocalBillData.Scan(app, InNoticeInStock, tranId, b.Barcode(d.Material, 6));
        Assert.True(s1.Ok, s1.ToString());
        var s2 = await LocalBillData.Scan(app, InNoticeInStock, tranId, b.Barcode(d.Material2, 5));
        Assert.True(s2.Ok, s2.ToString());
        var submit = await LocalBillData.Submit(app, InNoticeInStock, tranId);
        Assert.True(submit.Ok, submit.ToString());
        var lines = d.Db.Queryable<StkInStockEntry>().Where(u => u.SrcBillId == noticeId).ToList();
        Assert.Equal([(d.Material, 6m, d.Loc), (d.Material2, 5m, d.Loc)], lines.OrderBy(u => u.Seq).Select(u => (u.MaterialId, u.Qty, u.DestWhLocId)));
    }
}
