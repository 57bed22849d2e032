namespace Lanvirex.Core.Enum.Qm;

public enum InspectWay
{
    Detailed_Degree,
}
