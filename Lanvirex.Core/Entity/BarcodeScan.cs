/*
 * Plain scan totals for one material and source task, declared without any table attribute.
 */
namespace Lanvirex.Core.Entity;

public class BarcodeScan
{
    public long MaterialId { get; set; }
    public decimal ScanQty { get; set; }
    public decimal AuxQty { get; set; }
    public long SrcTaskId { get; set; }
}
