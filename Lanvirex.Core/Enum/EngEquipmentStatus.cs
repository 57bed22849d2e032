/*
 * Normal 0 is the default; Repair is 1 and Scrap 2.
 */
namespace Lanvirex.Core.Enum;

/// <summary>设备状态</summary>
public enum EngEquipmentStatus
{
    Normal,
    Repair,
    Scrap,
}
