/*
 * Runs the colour-box check screen through PdaModelClient against the shared AppFactory. Barcodes
 * and a report template are inserted straight into the database, and the screen is driven in the
 * order it needs: open, scan, pick a template, print, scan again, submit. The stored
 * PrdColorBoxCheckRecord is then read back to show that the check was saved with the template
 * name.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Colour-box check on the handheld: scan, print the label on the server's printer, scan it again as check and as box label, record the check.</summary>
public class ColorBoxCheckTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task PrintedLabelScannedTwiceIsRecordedAsChecked()
    {
        var pda = new PdaModelClient(app, "PdaColorBoxCheckModel");
        var x = pda.Insert(new BdBarcode { Barcode = PdaModelClient.Code("CB") });
        var y = pda.Insert(new BdBarcode { Barcode = PdaModelClient.Code("CB") });
        var template = pda.Insert(new SysReportTemplate { Id = Yitter.IdGenerator.YitIdHelper.NextId(), Number = PdaModelClient.Code("T"), Name = "彩盒标签", Json = "" });
        await pda.Open();
        // The first scan of a known barcode puts 803 in Extras["code"] rather than failing, and
        // the test pins only that number.
        Assert.Equal(803, (int)(await pda.Scan(x.Barcode)).Extras["code"]);
        Assert.Contains("请先选择模板", (await pda.SubmitReturnData("print", """{"printType":"PrintService"}""")).Message);
        await pda.Field("template.template", $"{template.Id}");
        var printer = PdaModelClient.Code("P");
        // A server print writes a PDF under print/<printer name> relative to the working
        // directory, and Assert.Single expects exactly one PDF in that folder.
        var printed = await pda.SubmitReturnData("print", $$"""{"printType":"Server","printName":"{{printer}}"}""");
        Assert.True(printed.Ok, printed.ToString());
        Assert.Single(Directory.GetFiles(Path.Combine("print", printer), "*.pdf"));
        Assert.Contains("校验条码不一致", (await pda.Scan(y.Barcode)).Message);
        // Once y has been refused as not matching, x is scanned twice more, and after the second
        // scan checkSn and boxSn both hold x.
        await pda.Scan(x.Barcode);
        var cells = (await pda.Scan(x.Barcode)).Result["barcodeCells"];
        Assert.Equal((x.Barcode, x.Barcode), ((string)cells["checkSn"], (string)cells["boxSn"]));

        Assert.True((await pda.Submit("submit")).Ok);
        Assert.True(pda.Db.Queryable<PrdColorBoxCheckRecord>().Any(r => r.BarcodeCode == x.Barcode && r.ReportTemplateName == "彩盒标签"));
    }
}
