using Lanvirex.Core.Enum.Zf;

namespace Lanvirex.Core.Entity.Zf;

public class SpotCheckRecord
{
    public DateTime? Date { get; set; }
    public object? Equipment { get; set; }
    public ZfStatus? Status { get; set; }
    public string PartNumber { get; set; }
    public string Barcodes { get; set; }
    public DateTime? CreateTime { get; set; }
    public long Id { get; set; }
    public bool IsSuccess { get; set; }
}
