namespace Lanvirex.Core.Entity.Email;

public class EmailSendLog
{
    public long Id { get; set; }
    public int RelateTranId { get; set; }
    public DateTime BeginTime { get; set; }
    public DateTime EndTime { get; set; }
    public int UseTime { get; set; }
    public string ActionName { get; set; }
    public string Content { get; set; }
    public string Title { get; set; }
    public string AttachmentName { get; set; }
    public string AttachmentAddress { get; set; }
    public string AttachmentType { get; set; }
    public string Result { get; set; }
    public string Host { get; set; }
    public int Port { get; set; }
    public string FromEmail { get; set; }
    public string ToEmail { get; set; }
    public string UserName { get; set; }
}
