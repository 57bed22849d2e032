using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class BdBatchFileTraceEntry
{
    public long EntryId { get; set; }
    public long Id { get; set; }
    public int Seq { get; set; }
    public BdBatchStatus BatchStatus { get; set; }
    public decimal Qty { get; set; }
    public long UnitId { get; set; }
    public long? SupplierId { get; set; }
    public long? CustomerId { get; set; }
    public string BillKey { get; set; }
    public string BillNo { get; set; }
    public DateTime? BillDate { get; set; }
    public string BillType { get; set; }
    public int? BillEntrySeq { get; set; }
    public long? BillId { get; set; }
    public long? BillEntryId { get; set; }
    public string OrderBillNo { get; set; }
    public DateTime EntryCreateTime { get; set; }
}
