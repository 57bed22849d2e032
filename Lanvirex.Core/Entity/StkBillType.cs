namespace Lanvirex.Core.Entity;

public class StkBillType : BdEntityBase
{
    public static string Number { get; set; }
    public static string Name { get; set; }
    public static object[] EntityName { get; set; }
    public static string Description { get; set; }
    public long Id { get; set; }
    public long TenantId { get; set; }
}
