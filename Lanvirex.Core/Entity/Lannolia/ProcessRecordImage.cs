namespace Lanvirex.Core.Entity.Lannolia;

public class ProcessRecordImage
{
    public long ProcessRecordId { get; set; }
    public long? ProcessRecordLogId { get; set; }
}
