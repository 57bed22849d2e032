using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class EngEquipment : BdEntityBase
{
    public string Number { get; set; }
    public string Name { get; set; }
    public static long DispatchId { get; set; }
    public static EngEquipmentType Type { get; set; }
    public static EngEquipmentStatus Status { get; set; }
    public long EquipmentId { get; set; }
    public int Id { get; set; }
    public long EquipmentGroupId { get; set; }
    public static string Specification { get; set; }
    public static string Brand { get; set; }
    public static string Manufacturer { get; set; }
    public static DateTime? BeginUseDate { get; set; }
    public static bool IsForbid { get; set; }
}
