namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

public static class DestHeadKeys
{
    public static string OutOrgName { get; set; }
    public static long OutOrgId { get; set; }
    public static string OutOrgNumber { get; set; }
    public static string OrgName { get; set; }
    public static long OrgId { get; set; }
    public static string OrgNumber { get; set; }
    public static string Date { get; set; }
    public static string CustomerName { get; set; }
    public static long CustomerId { get; set; }
    public static string CustomerNumber { get; set; }
    public static string DeliveryDeptName { get; set; }
    public static long DeliveryDeptId { get; set; }
    public static string DeliveryDeptNumber { get; set; }
}
