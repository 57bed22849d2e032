/*
 * Sends HTML email over SMTP with MailKit and writes one EmailSendLog row for each attempt that
 * reaches the send step. SendEmail looks up recipients and SMTP server settings from enabled
 * system dictionary entries, attaches files read from disk, and returns the server response or the
 * exception message. SenEmailMessage takes the account, recipients and server options from its
 * caller and appends a DataTable to the body as an HTML table. In both methods a send error is
 * caught and stored as result text rather than thrown.
 */
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using MimeKit;
using Lanvirex.Application.Service.Proj.ProjSysEmail.Dto;
using Lanvirex.Core.Entity.Email;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Service.Proj.ProjSysEmail
{
    public class ProjSendEmailService : ITransient, IPrivateDependency
    {
        private readonly SqlSugarRepository<SysDictType> sysDictReq;

        private readonly EmailOptions _emailOptions;

        public ProjSendEmailService(IServiceProvider serviceProvider,IOptions<EmailOptions> emailOptions)
        {
            _emailOptions = emailOptions.Value;
            sysDictReq = serviceProvider.GetService<SqlSugarRepository<SysDictType>>();
        }

        /// <summary>
        /// Returns the SMTP server's response text on success, or the exception message if the send
        /// step fails.
        /// </summary>
        public async Task<string> SendEmail(ProjSendEmailInput input)
        {
            // Recipients are every enabled dictionary data entry under the enabled dictionary type
            // whose code equals ToEmailDicCode. Code becomes the display name and Value the
            // address. No match yields an empty table and a message with no To addresses.
            var outSendto = sysDictReq.Context.Queryable(sysDictReq.AsQueryable()
    .LeftJoin<SysDictData>((t, d) => t.Id == d.DictTypeId)
    .Where((t, d) => t.Code == input.ToEmailDicCode)
    .Where((t, d) => d.Status == StatusEnum.Enable)
    .Where((t, d) => t.Status == StatusEnum.Enable)
    .Select((t, d) => new
    {
        Value = d.Value,
        Code = d.Code
    })).ToDataTable();

            // 查询邮箱服务器配置信息
            var emailSenderList = sysDictReq.Context.Queryable(sysDictReq.AsQueryable()
    .LeftJoin<SysDictData>((t, d) => t.Id == d.DictTypeId)
    .Where((t, d) => t.Code == "EmailSender")
    .Where((t, d) => d.Status == StatusEnum.Enable)
    .Where((t, d) => t.Status == StatusEnum.Enable)
    .Select((t, d) => new
    {
        Value = d.Value,
        Code = d.Code
    })).ToDataTable();



            // The EmailSender dictionary needs entries coded Host, Port, UserName and Password.
            // DataTable.Select returns an array of matching rows, so any missing entry is caught
            // by the length check below.
            var host = emailSenderList.Select("Code='Host'");//邮箱服务器地址
            var port = emailSenderList.Select("Code='Port'");//邮箱服务端口
            var userName = emailSenderList.Select("Code='UserName'");//发件人(用户名)
            var password = emailSenderList.Select("Code='Password'");//授权码
            if (host.Length == 0 || port.Length == 0 || userName.Length == 0 || password.Length == 0)
            {
                throw Oops.Bah(L.Text["邮件信息配置不完整，请联系管理员"]);
            }
            // If a code appears more than once, only the first matching row is used.
            var host_value = host[0]["Value"].ToString();
            // Port must parse as an integer, otherwise Convert.ToInt32 throws a FormatException
            // before any connection is made.
            var port_value = Convert.ToInt32(port[0]["Value"].ToString());
            var userName_value = userName[0]["Value"].ToString();
            var password_value = password[0]["Value"].ToString();
            string toSendEmail = string.Empty;
            var outMessage = new MimeMessage();
            // UserName serves as the sender address, the display name and the SMTP login.
            outMessage.From.Add(new MailboxAddress(userName_value, userName_value));
            // Also builds toSendEmail as a comma-joined address list for the log. For example,
            // values A and B give "A,B", because no comma is added after the last row.
            for (int i = 0; i < outSendto.Rows.Count; i++)
            {
                outMessage.To.Add(new MailboxAddress(outSendto.Rows[i]["Code"].ToString(), outSendto.Rows[i]["Value"].ToString()));
                toSendEmail+= outSendto.Rows[i]["Value"].ToString();
                if( i < outSendto.Rows.Count-1)
                {
                    toSendEmail += ",";
                }


            }
            outMessage.Subject = input.Title;

            // In this mixed multipart the HTML body is the first part and each attachment is a
            // further part.
            var multipart = new Multipart("mixed");

            //发送HTML格式的邮箱正文
            multipart.Add(new TextPart("html")
            {
                Text = input.Content
            });

            var attachmentArr = "";
            var attachmentPathArr = "";
            var attachmentTypeArr = "";
            // AttachmentList must be non-null when IsAttachment is true, or the loop throws.
            if (input.IsAttachment)
            {
                for (var i = 0; i < input.AttachmentList.Count; i++)
                {
                    var contentType = input.AttachmentList[i].AcceptContentType;
                    var acceptAttachmentName = input.AttachmentList[i].AcceptAttachmentName;
                    var attachmentName = input.AttachmentList[i].AttachmentName;
                    var attachmentPath = input.AttachmentList[i].AttachmentPath;
                    var attachmentType = input.AttachmentList[i].AttachmentType;

                    // The file on disk is AttachmentPath, AttachmentName and AttachmentType joined
                    // with no separator, so any directory separator or dot must already be part of
                    // those values. The recipient sees AcceptAttachmentName plus AttachmentType
                    // instead.
                    var attachment = new MimePart(contentType)
                    {
                        Content = new MimeContent(File.OpenRead(attachmentPath + attachmentName + attachmentType), ContentEncoding.Binary),
                        ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                        ContentTransferEncoding = ContentEncoding.Binary,
                        FileName = Path.GetFileName(acceptAttachmentName + attachmentType)
                    };
                    // Three comma-joined lists of names, full paths and types are kept for the
                    // log, built the same way as the recipient list.
                    attachmentArr += attachmentName + attachmentType;
                    attachmentPathArr += attachmentPath + attachmentName + attachmentType;
                    attachmentTypeArr += attachmentType;
                    if (i < input.AttachmentList.Count - 1)
                    {
                        attachmentArr += ",";
                        attachmentPathArr += ",";
                        attachmentTypeArr += ",";
                    }
                    multipart.Add(attachment);
                }

            }
            outMessage.Body = multipart;

            // Port 465 means TLS from the first byte, 587 means upgrading a plain connection with
            // STARTTLS, and any other port uses MailKit's Auto choice.
            var secureSocketOptions = port_value switch
            {
                465 => SecureSocketOptions.SslOnConnect,
                587 => SecureSocketOptions.StartTls,
                _ => SecureSocketOptions.Auto,
            };

            using var emailClient = new SmtpClient();

            // Connect and Authenticate sit outside the try block, so a connection or login failure
            // propagates to the caller and no log row is written.
            emailClient.Connect(host_value, port_value, secureSocketOptions);
            emailClient.Authenticate(userName_value, password_value);
            // Timing starts after login, so UseTime covers only sending and disconnecting.
            var beginTime = DateTime.Now;
            DateTime endTime;
            var useTime = 0;
            var res = "";
            try
            {
                var result = emailClient.Send(outMessage);
                emailClient.Disconnect(true);
                endTime = DateTime.Now;
                useTime = Convert.ToInt32((endTime - beginTime).TotalMilliseconds);
                res = result;
            }
            catch (Exception ex)
            {
                // The client still disconnects after a failed send; if that call throws too, the
                // exception escapes and no log row is written.
                emailClient.Disconnect(true);
                endTime = DateTime.Now;
                useTime = Convert.ToInt32((endTime - beginTime).TotalMilliseconds);
                res = ex.Message;
            }

            // The log row records host, port, sender, recipients, attachment lists, timing and
            // result; RelateTranId is fixed at 0.
            var rep = App.GetService<SqlSugarRepository<EmailSendLog>>();
            EmailSendLog req = new EmailSendLog
            {
                Id = YitIdHelper.NextId(),
                RelateTranId = 0,
                BeginTime = beginTime,
                EndTime = endTime,
                UseTime = useTime,
                ActionName = input.ActionName,
                Content = input.Content,
                Title = input.Title,
                AttachmentName = attachmentArr,
                AttachmentAddress = attachmentPathArr,
                AttachmentType = attachmentTypeArr,
                Result = res,
                Host = host_value,
                Port = port_value,
                FromEmail = userName_value,
                ToEmail = toSendEmail,
                UserName = userName_value,
            };
            await rep.InsertAsync(req);

            return res;
        }

            /// <summary>
        /// 发送带表格的邮件: 表格转成 HTML 表附在正文后；recipients 为逗号分隔的收件邮箱，sender 为发件人显示名
        /// </summary>
        public async Task SenEmailMessage(string emailSubject, DataTable table, string emailBody, string sendAccount, string sendPassword, string recipients, string sender, EmailOptions options)
        {
            // The body starts from emailBody, or empty text when it is null. The table is appended
            // only when it has columns: a header row from column names, then one row per DataRow,
            // with every cell HTML-encoded and null cells written as empty text.
            var html = new System.Text.StringBuilder(emailBody ?? "");
            if (table != null && table.Columns.Count > 0)
            {
                html.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"4\"><tr>");
                foreach (DataColumn column in table.Columns)
                    html.Append("<th>").Append(System.Net.WebUtility.HtmlEncode(column.ColumnName)).Append("</th>");
                html.Append("</tr>");
                foreach (DataRow row in table.Rows)
                {
                    html.Append("<tr>");
                    foreach (DataColumn column in table.Columns)
                        html.Append("<td>").Append(System.Net.WebUtility.HtmlEncode(row[column]?.ToString() ?? "")).Append("</td>");
                    html.Append("</tr>");
                }
                html.Append("</table>");
            }
            var message = new MimeMessage();
            // The display name falls back to sendAccount when sender is null.
            message.From.Add(new MailboxAddress(sender ?? sendAccount, sendAccount));
            // The recipients string is split on commas, with entries trimmed and empty ones
            // dropped, so "A, ,B" gives two recipients, each used as both name and address. A null
            // string gives none.
            foreach (var to in (recipients ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                message.To.Add(new MailboxAddress(to, to));
            message.Subject = emailSubject;
            message.Body = new TextPart("html") { Text = html.ToString() };

            var beginTime = DateTime.Now;
            string res;
            using var client = new SmtpClient();
            try
            {
                // Uses the same port-to-TLS rule as SendEmail, but the connection is inside the
                // try, so connect errors are logged rather than thrown.
                await client.ConnectAsync(options.Host, options.Port, options.Port switch
                {
                    465 => SecureSocketOptions.SslOnConnect,
                    587 => SecureSocketOptions.StartTls,
                    _ => SecureSocketOptions.Auto,
                });
                // Login is skipped when no password is given or the server does not advertise
                // authentication.
                if (!string.IsNullOrEmpty(sendPassword) && client.Capabilities.HasFlag(SmtpCapabilities.Authentication))
                    await client.AuthenticateAsync(sendAccount, sendPassword);
                res = await client.SendAsync(message);
                await client.DisconnectAsync(true);
            }
            catch (Exception ex)
            {
                // Any error from connecting, logging in, sending or disconnecting becomes the
                // logged Result text. The method returns nothing, so the log is the only record of
                // the outcome.
                res = ex.Message;
            }
            var endTime = DateTime.Now;
            // Content holds the full generated HTML including the table, and ActionName is always
            // this method's name. RelateTranId and the attachment fields are left unset.
            await App.GetService<SqlSugarRepository<EmailSendLog>>().InsertAsync(new EmailSendLog
            {
                Id = YitIdHelper.NextId(),
                BeginTime = beginTime,
                EndTime = endTime,
                UseTime = Convert.ToInt32((endTime - beginTime).TotalMilliseconds),
                ActionName = nameof(SenEmailMessage),
                Content = html.ToString(),
                Title = emailSubject,
                Result = res,
                Host = options.Host,
                Port = options.Port,
                FromEmail = sendAccount,
                ToEmail = recipients,
                UserName = sendAccount,
            });
        }
    }
}
