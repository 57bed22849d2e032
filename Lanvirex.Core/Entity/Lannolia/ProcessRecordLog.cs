namespace Lanvirex.Core.Entity.Lannolia;

public class ProcessRecordLog
{
    public long ProcessRecordId { get; set; }
    public long? Id { get; set; }
    public bool UploadFlag { get; set; }
    public string ProcessName { get; set; }
    public string Barcode { get; set; }
    public DateTime? CreateTime { get; set; }
    public bool IsSuccess { get; set; }
    public string Data { get; set; }
}
