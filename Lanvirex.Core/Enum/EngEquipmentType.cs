/*
 * Single 0 is the default; Group is 1.
 */
namespace Lanvirex.Core.Enum;

/// <summary>设备类型：组内设备须指定设备组</summary>
public enum EngEquipmentType
{
    Single,
    Group,
}
