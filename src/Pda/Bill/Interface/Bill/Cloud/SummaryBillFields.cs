namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

public static class SummaryBillFields
{
}
