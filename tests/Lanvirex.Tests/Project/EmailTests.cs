/*
 * Sends the report e-mails to a TcpListener on a loopback port picked by the system. The listener
 * answers SMTP commands just far enough to take one message. Push writes the EmailSender
 * dictionary so that the app's mailer connects to that listener. It then calls the route and
 * returns the app's answer together with the raw message text. The two tests add the recipient
 * dictionary of their report, then check the recipients, the send log and the attached workbook.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Email;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Project;

/// <summary>The report e-mails, sent to a mail server on this machine (a listener that speaks enough SMTP to take one message).</summary>
public class EmailTests(AppFactory app) : IClassFixture<AppFactory>
{
    private readonly ProjData data = new(app);

    /// <summary>
    /// Adds a dictionary type whose code and name are both type, plus one data row per pair, with
    /// the pair's code also used as the row's name.
    /// </summary>
    private void Dict(string type, params (string Code, string Value)[] rows)
    {
        var id = data.Add(new SysDictType { Code = type, Name = type });
        data.AddRange(rows.Select(r => new SysDictData { Id = ProjData.NewId(), DictTypeId = id, Code = r.Code, Value = r.Value, Name = r.Code }).ToArray());
    }

    private static async Task<string> TakeOneMail(TcpListener listener)
    {
        // The using disposes the client when the method returns, which closes the connection after
        // QUIT.
        using var client = await listener.AcceptTcpClientAsync();
        var stream = client.GetStream();
        var reader = new StreamReader(stream);
        // SMTP lines end in CRLF. AutoFlush sends each reply at once, so the client is never left
        // waiting on a buffered answer.
        var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
        await writer.WriteLineAsync("220 localhost");
        var mail = new StringBuilder();
        // Reads commands until the client closes the connection, and dispatches on the first word,
        // upper-cased.
        for (string line; (line = await reader.ReadLineAsync()) != null;)
            switch (line.Split(' ')[0].ToUpperInvariant())
            {
                // The 250- line continues the reply and the final 250 line ends it. Advertising
                // AUTH lets the client log in with the configured user.
                case "EHLO": await writer.WriteLineAsync("250-localhost\r\n250 AUTH PLAIN LOGIN"); break;
                // Every AUTH attempt is accepted in one step, whatever the credentials.
                case "AUTH": await writer.WriteLineAsync("235 accepted"); break;
                case "DATA":
                    await writer.WriteLineAsync("354 go on");
                    // Collects message lines up to the lone dot that ends DATA; the dot itself is
                    // not kept.
                    for (string l; (l = await reader.ReadLineAsync()) is not (null or ".");) mail.AppendLine(l);
                    await writer.WriteLineAsync("250 queued");
                    break;
                case "QUIT": await writer.WriteLineAsync("221 bye"); return mail.ToString();
                // MAIL FROM, RCPT TO and any other command all get a plain 250.
                default: await writer.WriteLineAsync("250 ok"); break;
            }
        // If the client closes without sending QUIT, whatever was collected so far is returned.
        return mail.ToString();
    }

    /// <summary>Calls a push route with the mail server set to a listener here; its answer and the mail taken.</summary>
    private async Task<(Envelope R, string Mail)> Push(string route)
    {
        // Port 0 makes the system pick a free port, which is read back from LocalEndpoint when the
        // dictionary is written.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            data.Db.Deleteable<SysDictType>().Where(u => u.Code == "EmailSender").ExecuteCommand(); // an earlier test's server
            Dict("EmailSender", ("Host", "127.0.0.1"), ("Port", ((IPEndPoint)listener.LocalEndpoint).Port.ToString()), ("UserName", "wms@localhost"), ("Password", "secret"));
            // This is not awaited yet, so the listener is already accepting while the GET below
            // makes the app connect.
            var server = TakeOneMail(listener);
            var r = await app.GetAsync(route);
            Assert.True(r.Ok, r.ToString());
            return (r, await server);
        }
        finally { listener.Stop(); }
    }

    [Fact]
    public async Task LackMaterialReportIsMailedToItsRecipientsWithTheWorkbook()
    {
        Dict("LackMaterialReport", ("采购", "buyer@localhost"), ("仓库", "store@localhost"));
        var (r, mail) = await Push("projLackMaterialReport/pushLackMaterialReportEmail");
        Assert.Contains("buyer@localhost", mail);
        Assert.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", mail);
        var log = data.Db.Queryable<EmailSendLog>().Single(u => u.ActionName == "缺料清单报表发送");
        // Both recipients of the dictionary are logged, joined by a comma.
        Assert.Equal("buyer@localhost,store@localhost", log.ToEmail);
        // The route's result carries the server's reply, which includes the 250 queued line.
        Assert.Contains("queued", (string)r.Result);
    }

    [Fact]
    public async Task ShelfLifeMailSumsTheBarcodesOfEachExpiryDateAndLocation()
    {
        Dict("ProjShelfLifeMaterialsReport", ("仓库", "store@localhost"));
        var m = data.Add(new BdMaterial { Number = "KF-1", Name = "KF-1料", IsBarcodeKfPeriod = true });
        var area = data.Add(new BdWhArea { Number = "A-KF", Name = "一期", EsNumber = "1D1" });
        var loc = data.Add(new BdWhLoc { Number = "L-01", Name = "位", EsNumber = "L-01", WhAreaId = area, IsAllowAllocate = true });
        // Two barcodes share the first expiry date, so that date sums to 5 + 7 = 12; the second
        // date has 2.
        foreach (var (qty, expiry) in new[] { (5m, "2027-01-13"), (7m, "2027-01-13"), (2m, "2027-03-14") })
            data.Add(new BdBarcode { Barcode = "KF" + qty, MaterialId = m, WhAreaId = area, WhLocId = loc, Qty = qty, BarcodeExpiryDate = DateTime.Parse(expiry), Status = BdBarcodeStatus.Stock });
        // The captured text is parsed as a MIME message so that the attachment can be read.
        var message = MimeKit.MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes((await Push("projShelfLifeMaterialsReport/pushShelfLifeMaterialsEmail")).Mail)));
        var xlsx = new MemoryStream();
        ((MimeKit.MimePart)message.Attachments.Single()).Content.DecodeTo(xlsx);
        using var package = new OfficeOpenXml.ExcelPackage(xlsx);
        var sheet = package.Workbook.Worksheets.First();
        // Row 1 holds the headers. Each data row becomes columns 2 to 5 joined by colons, for
        // example name:location:expiry:quantity.
        var rows = Enumerable.Range(2, sheet.Dimension.End.Row - 1).Select(r => string.Join(":", Enumerable.Range(2, 4).Select(c => sheet.Cells[r, c].Text)));
        Assert.Equal(["KF-1料:L-01:2027-01-13 00:00:00:12", "KF-1料:L-01:2027-03-14 00:00:00:2"], rows.Order());
    }
}
