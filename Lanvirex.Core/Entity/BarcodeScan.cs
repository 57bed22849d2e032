namespace Lanvirex.Core.Entity;

public class BarcodeScan
{
    public static long MaterialId { get; set; }
    public static decimal ScanQty { get; set; }
    public static decimal AuxQty { get; set; }
    public static long SrcTaskId { get; set; }
}
