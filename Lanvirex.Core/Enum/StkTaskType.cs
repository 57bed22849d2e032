namespace Lanvirex.Core.Enum;

public enum StkTaskType
{
}
