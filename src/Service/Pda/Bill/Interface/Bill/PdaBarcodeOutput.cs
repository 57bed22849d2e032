namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

/// <summary>
/// Holds one static ScanQty, so all callers share a single value.
/// </summary>
public static class PdaBarcodeOutput
{
    public static decimal ScanQty { get; set; }
}
