namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkReceive;

public static class FormPlugInListConst
{
    public static string DBSQD { get; set; }
}
