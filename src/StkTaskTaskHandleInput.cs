/*
 * Data shapes for a request: one Id and a list of entries, each giving batch and date details,
 * source and destination placement, and a quantity.
 */
namespace Lanvirex.Application;

public class StkTaskTaskHandleInput
{
    public long Id { get; set; }

    public List<StkTaskTaskHandleEntry> Entries { get; set; }
}

public class StkTaskTaskHandleEntry
{
    public long EntryId { get; set; }

    public string BatchNo { get; set; }

    public DateTime? ProduceDate { get; set; }

    public DateTime? ExpiryDate { get; set; }

    public long? SrcWhAreaId { get; set; }

    public long? SrcWhLocId { get; set; }

    public long? SrcContainerId { get; set; }

    /// <summary>
    /// Unlike the nullable source fields, destination area and location are plain longs, so an
    /// entry that leaves them unset holds zero rather than null.
    /// </summary>
    public long DestWhAreaId { get; set; }

    public long DestWhLocId { get; set; }

    public long? DestContainerId { get; set; }

    public decimal HandleQty { get; set; }
}
