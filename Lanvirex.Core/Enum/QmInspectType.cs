namespace Lanvirex.Core.Enum;

public enum QmInspectType
{
}
