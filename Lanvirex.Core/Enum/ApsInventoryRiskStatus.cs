namespace Lanvirex.Core.Enum;

public enum ApsInventoryRiskStatus
{
    UnPrepared,
    Prepared,
    PartiallyPrepared,
}
