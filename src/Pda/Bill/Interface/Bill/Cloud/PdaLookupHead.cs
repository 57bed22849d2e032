namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

public static class PdaLookupHead
{
    public static string FID { get; set; }
    public static string FNumber { get; set; }
    public static string FName { get; set; }
}
