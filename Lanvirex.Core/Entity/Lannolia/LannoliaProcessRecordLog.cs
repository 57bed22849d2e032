namespace Lanvirex.Core.Entity.Lannolia;

public class LannoliaProcessRecordLog
{
    public long ProcessRecordId { get; set; }
    public long Id { get; set; }
}
