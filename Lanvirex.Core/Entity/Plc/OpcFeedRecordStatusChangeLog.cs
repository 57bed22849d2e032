namespace Lanvirex.Core.Entity.Plc;

public class OpcFeedRecordStatusChangeLog
{
    public string Error { get; set; }
    public string ChangeType { get; set; }
    public bool OldValue { get; set; }
    public bool NewValue { get; set; }
    public string RelJson { get; set; }
    public long RecordId { get; set; }
    public DateTime? CreateTime { get; set; }
}
