namespace Lanvirex.Core.Entity;

public class BdEmployee : BdEntityBase
{
    public long BindUserId { get; set; }
    public bool IsForbid { get; set; }
    public string Number { get; set; }
    public int Id { get; set; }
    public string Name { get; set; }
    public static string Department { get; set; }
    public static string BindUserName { get; set; }
    public static long EsId { get; set; }
    public static string EsNumber { get; set; }
    public static string Description { get; set; }
    public static string? JobNumber { get; set; }
    public long OperEmpId { get; set; }
}
