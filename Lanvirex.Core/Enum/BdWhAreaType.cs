namespace Lanvirex.Core.Enum;

public enum BdWhAreaType
{
    ProductionInStorage,
    OtherInStorage,
    SUN_OF_4PL,
    讯检Probe,
}
