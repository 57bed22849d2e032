/*
 * String keys of bill-head columns, in camelCase. Organisation, out-organisation, customer and
 * delivery department each have an Id, Number and Name key, so one selected record fills three
 * head fields; date is a single field.
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// 单据头列的字段名
/// </summary>
public static class DestHeadKeys
{
    public const string Date = "date";
    public const string OrgId = "orgId";
    public const string OrgNumber = "orgNumber";
    public const string OrgName = "orgName";
    public const string OutOrgId = "outOrgId";
    public const string OutOrgNumber = "outOrgNumber";
    public const string OutOrgName = "outOrgName";
    public const string CustomerId = "customerId";
    public const string CustomerNumber = "customerNumber";
    public const string CustomerName = "customerName";
    public const string DeliveryDeptId = "deliveryDeptId";
    public const string DeliveryDeptNumber = "deliveryDeptNumber";
    public const string DeliveryDeptName = "deliveryDeptName";
}
