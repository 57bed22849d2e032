/*
 * Records one email send per row: timing, subject and body, attachment details, the result text,
 * and the mail server and account used.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity.Email;

/// <summary>
/// 邮件发送记录
/// </summary>
[SugarTable("Sys_EmailSendLog", "邮件发送记录")]
public class EmailSendLog : EntityBaseId
{
    /// <summary>
    /// Not nullable here, unlike the cloud API log, so every send log carries a transaction id, and
    /// the id is 0 if none was set.
    /// </summary>
    [SugarColumn(ColumnDescription = "关联事务Id")]
    public long RelateTranId { get; set; }

    [SugarColumn(ColumnDescription = "开始时间")]
    public DateTime BeginTime { get; set; }

    [SugarColumn(ColumnDescription = "结束时间")]
    public DateTime EndTime { get; set; }

    /// <summary>
    /// Elapsed time in milliseconds as an int; for example, 1500 means one and a half seconds.
    /// </summary>
    [SugarColumn(ColumnDescription = "耗时(毫秒)")]
    public int UseTime { get; set; }

    [SugarColumn(ColumnDescription = "功能", Length = 128, IsNullable = true)]
    public string ActionName { get; set; }

    [SugarColumn(ColumnDescription = "标题", Length = 256, IsNullable = true)]
    public string Title { get; set; }

    [SugarColumn(ColumnDescription = "内容", ColumnDataType = "text", IsNullable = true)]
    public string Content { get; set; }

    /// <summary>
    /// Attachment name, address and type are single strings limited to 1024, 2048 and 256
    /// characters, and longer values do not fit these columns.
    /// </summary>
    [SugarColumn(ColumnDescription = "附件名", Length = 1024, IsNullable = true)]
    public string AttachmentName { get; set; }

    [SugarColumn(ColumnDescription = "附件地址", Length = 2048, IsNullable = true)]
    public string AttachmentAddress { get; set; }

    [SugarColumn(ColumnDescription = "附件类型", Length = 256, IsNullable = true)]
    public string AttachmentType { get; set; }

    /// <summary>
    /// The result is capped at 2048 characters, unlike Content, which is stored as text.
    /// </summary>
    [SugarColumn(ColumnDescription = "发送结果", Length = 2048, IsNullable = true)]
    public string Result { get; set; }

    [SugarColumn(ColumnDescription = "邮件服务器", Length = 128, IsNullable = true)]
    public string Host { get; set; }

    /// <summary>
    /// Port is a non-nullable int, so a missing value is stored as 0.
    /// </summary>
    [SugarColumn(ColumnDescription = "端口")]
    public int Port { get; set; }

    [SugarColumn(ColumnDescription = "发件邮箱", Length = 128, IsNullable = true)]
    public string FromEmail { get; set; }

    /// <summary>
    /// All recipients go into this one column of up to 2048 characters.
    /// </summary>
    [SugarColumn(ColumnDescription = "收件邮箱", Length = 2048, IsNullable = true)]
    public string ToEmail { get; set; }

    /// <summary>
    /// The login user name for the mail server; this log has no column for a password.
    /// </summary>
    [SugarColumn(ColumnDescription = "用户名", Length = 128, IsNullable = true)]
    public string UserName { get; set; }
}
