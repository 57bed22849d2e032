namespace Lanvirex.Core.Enum;

public enum EngEquipmentType
{
    Group,
}
