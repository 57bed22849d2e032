namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

public static class K3BusinessInfo
{
    public static string SAL_OUTSTOCK { get; set; }
    public static string SAL_DELIVERYNOTICE { get; set; }
    public static string STK_TransferDirect { get; set; }
}
