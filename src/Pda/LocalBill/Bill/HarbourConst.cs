namespace Lanvirex.Application.Pda.LocalBill.Bill;

public static class HarbourConst
{
    public static string StkInNotice { get; set; }
    public static string StkTransferNotice { get; set; }
}
