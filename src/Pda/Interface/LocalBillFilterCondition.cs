namespace Lanvirex.Application.Pda.Interface;

public class LocalBillFilterCondition
{
    public static string NotEquals { get; set; }
}
