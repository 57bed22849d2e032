namespace Lanvirex.Core.Enum;

public enum ApsDeliveryStatus
{
    SeriouslyDelayed,
    Delayed,
    Early,
    Normal,
}
