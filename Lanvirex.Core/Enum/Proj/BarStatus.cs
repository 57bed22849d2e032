namespace Lanvirex.Core.Enum.Proj;

public enum BarStatus
{
    在库,
}
