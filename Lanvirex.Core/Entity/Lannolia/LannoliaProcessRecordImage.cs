namespace Lanvirex.Core.Entity.Lannolia;

public class LannoliaProcessRecordImage
{
    public long ProcessRecordId { get; set; }
    public long ProcessRecordLogId { get; set; }
}
