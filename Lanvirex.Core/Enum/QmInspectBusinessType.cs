namespace Lanvirex.Core.Enum;

public enum QmInspectBusinessType
{
    Repair,
    InspectionInspect,
}
