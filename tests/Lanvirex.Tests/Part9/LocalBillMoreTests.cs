using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Part9;

/// <summary>Handheld local bills of the other links: receipt to put-away, transfer notice to transfer, task to out-stock, notice to notice.</summary>
public class LocalBillMoreTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task ReceiptBarcodesArePutAway()
    {
        const string key = "StkReceive_StkInStock";
        var b = new LocalBillData(app);
        var d = b.D;
        var receiptId = await b.Notice(app, "stkReceive", "SHD", 10, 5);
        var tranId = await LocalBillData.Open(app, key);
        Assert.True((await LocalBillData.Select(app, key, tranId, "SourceInfo", $"{receiptId}")).Ok);
        Assert.True((await LocalBillData.Select(app, key, tranId, "Stock", $"{d.Area}_{d.Loc}")).Ok);
        // checked labels last used by the receipt lines
        var entries = d.Db.Queryable<StkReceiveEntry>().Where(u => u.Id == receiptId).OrderBy(u => u.Seq).ToList();
        var codes = entries.Select(e => b.Barcode(e.MaterialId, e.Qty)).ToList();
        foreach (var (code, e) in codes.Zip(entries))
            d.Db.Updateable<BdBarcode>().SetColumns(u => new BdBarcode { Status = BdBarcodeStatus.Checked, LastExecBillKey = "StkReceive", LastExecBillId = receiptId, LastExecBillEntryId = e.EntryId })
                .Where(u => u.Barcode == code).ExecuteCommand();
        foreach (var code in codes)
        {
            var scan = await LocalBillData.Scan(app, key, tranId, code);
            Assert.True(scan.Ok, scan.ToString());
        }
        var submit = await LocalBillData.Submit(app, key, tranId);
        Assert.True(submit.Ok, submit.ToString());
        var lines = d.Db.Queryable<StkInStockEntry>().Where(u => u.SrcBillId == receiptId).ToList();
        Assert.Equal([(d.Material, 10m), (d.Material2, 5m)], lines.OrderBy(u => u.Seq).Select(u => (u.MaterialId, u.Qty)));
    }
}
