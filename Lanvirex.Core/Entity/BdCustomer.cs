using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class BdCustomer : EntityBase
{
    public string Number { get; set; }
    public string Name { get; set; }
    public bool IsForbid { get; set; }
    public string EsNumber { get; set; }
    public string EsId { get; set; }
    public static string Description { get; set; }
    public string NsNumber { get; set; }
    public long Id { get; set; }
    public string NsId { get; set; }
}
