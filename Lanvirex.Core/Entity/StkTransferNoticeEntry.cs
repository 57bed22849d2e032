namespace Lanvirex.Core.Entity;

public class StkTransferNoticeEntry : EntryEntityBase
{
    public string EsEntryId { get; set; }
}
