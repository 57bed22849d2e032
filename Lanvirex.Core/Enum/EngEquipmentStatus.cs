namespace Lanvirex.Core.Enum;

public enum EngEquipmentStatus
{
}
