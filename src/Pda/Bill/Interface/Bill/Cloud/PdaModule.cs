namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

public static class PdaModule
{
    public static string CloudSalDeliveryNoticeSalOutStock { get; set; }
    public static string CloudPurReceiveBillStkInStock { get; set; }
    public static string CloudSalConsignmentSettleSalReturnStock { get; set; }
}
