namespace Lanvirex.Core.Entity;

public class QmInspectItemReasonEntry
{
    public long RelEntryId { get; set; }
    public long DefectReasonTypeId { get; set; }
}
