namespace Lanvirex.Core.Entity;

public class EngOper : BdEntityBase
{
    public long Id { get; set; }
    public static string Number { get; set; }
    public static string Name { get; set; }
    public static string WorkshopNumber { get; set; }
    public static string WorkshopName { get; set; }
    public static string Description { get; set; }
    public static bool IsForbid { get; set; }
    public static DateTime? WorkTime { get; set; }
    public static bool NeedEquipment { get; set; }
    public static bool NeedCutter { get; set; }
    public static bool IsLastInspect { get; set; }
    public static bool IsFirstInspect { get; set; }
    public static bool IsOutSrc { get; set; }
    public static bool IsPreOperStartCheck { get; set; }
    public static bool IsCollectEquipmentImage { get; set; }
    public static bool IsCheckPassStation { get; set; }
    public static bool IsBindRawMaterialBarcode { get; set; }
    public static bool IsEquipmentApiReceive { get; set; }
    public IEnumerable<object> EquipmentEntries { get; set; }
}
