using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class BdDepartment : EntityBase
{
    public string Number { get; set; }
    public string Name { get; set; }
    public bool IsForbid { get; set; }
    public string EsNumber { get; set; }
    public string EsId { get; set; }
    public static long Id { get; set; }
    public static string FullName { get; set; }
    public static string Parent { get; set; }
    public static string Description { get; set; }
}
