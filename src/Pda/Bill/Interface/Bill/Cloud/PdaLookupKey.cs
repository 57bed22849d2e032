namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

public static class PdaLookupKey
{
    public static string ORG_Organizations { get; set; }
}
