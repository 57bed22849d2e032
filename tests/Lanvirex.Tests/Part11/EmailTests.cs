using System.Net;
using System.Net.Sockets;
using System.Text;
using Admin.NET.Core;
using Lanvirex.Core.Entity.Email;
using Xunit;

namespace Lanvirex.Tests.Part11;

/// <summary>The report e-mails, sent to a mail server on this machine (a listener that speaks enough SMTP to take one message).</summary>
public class EmailTests(AppFactory app) : IClassFixture<AppFactory>
{
    private readonly ProjData data = new(app);

    private void Dict(string type, params (string Code, string Value)[] rows)
    {
        var id = data.Add(new SysDictType { Code = type, Name = type });
        data.AddRange(rows.Select(r => new SysDictData { Id = ProjData.NewId(), DictTypeId = id, Code = r.Code, Value = r.Value, Name = r.Code }).ToArray());
    }

    private static async Task<string> TakeOneMail(TcpListener listener)
    {
        using var client = await listener.AcceptTcpClientAsync();
        var stream = client.GetStream();
        var reader = new StreamReader(stream);
        var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
        await writer.WriteLineAsync("220 localhost");
        var mail = new StringBuilder();
        for (string line; (line = await reader.ReadLineAsync()) != null;)
            switch (line.Split(' ')[0].ToUpperInvariant())
            {
                case "EHLO": await writer.WriteLineAsync("250-localhost\r\n250 AUTH PLAIN LOGIN"); break;
                case "AUTH": await writer.WriteLineAsync("235 accepted"); break;
                case "DATA":
                    await writer.WriteLineAsync("354 go on");
                    for (string l; (l = await reader.ReadLineAsync()) is not (null or ".");) mail.AppendLine(l);
                    await writer.WriteLineAsync("250 queued");
                    break;
                case "QUIT": await writer.WriteLineAsync("221 bye"); return mail.ToString();
                default: await writer.WriteLineAsync("250 ok"); break;
            }
        return mail.ToString();
    }

    [Fact]
    public async Task LackMaterialReportIsMailedToItsRecipientsWithTheWorkbook()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Dict("EmailSender", ("Host", "127.0.0.1"), ("Port", port.ToString()), ("UserName", "wms@localhost"), ("Password", "secret"));
            Dict("LackMaterialReport", ("采购", "buyer@localhost"), ("仓库", "store@localhost"));
            var server = TakeOneMail(listener);
            var r = await app.GetAsync("projLackMaterialReport/pushLackMaterialReportEmail");
            Assert.True(r.Ok, r.ToString());
            var mail = await server;
            Assert.Contains("buyer@localhost", mail);
            Assert.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", mail);
            var log = data.Db.Queryable<EmailSendLog>().Single();
            Assert.Equal("buyer@localhost,store@localhost", log.ToEmail);
            Assert.Contains("queued", (string)r.Result);
        }
        finally { listener.Stop(); }
    }
}
