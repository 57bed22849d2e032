using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class BdBatchFile : EntityBase
{
    public static string BatchNo { get; set; }
    public static BdBatchStatus BatchStatus { get; set; }
    public static DateTime? ProduceDate { get; set; }
    public static DateTime? ExpiryDate { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static string CreateUserName { get; set; }
    public static string Memo { get; set; }
    public long Id { get; set; }
    public long MaterialId { get; set; }
    public long SupplierId { get; set; }
    public long CustomerId { get; set; }
    public DateTime? InStockDate { get; set; }
    public List<BdBatchFileTraceEntry> TraceEntries { get; set; }
}
