namespace Lanvirex.Core.Entity;

public class BdWhLoc : BdEntityBase
{
    public long WhAreaId { get; set; }
    public string Number { get; set; }
    public bool IsForbid { get; set; }
    public long WarehouseId { get; set; }
    public static string Name { get; set; }
    public static string Stock { get; set; }
    public static string Description { get; set; }
    public static DateTime? UpdateTime { get; set; }
    public long WhLocId { get; set; }
    public long Id { get; set; }
    public string EsId { get; set; }
    public bool IsPutAwayNonInspect { get; set; }
    public string EsNumber { get; set; }
    public string Group { get; set; }
    public string PutAwayOrder { get; set; }
}
