namespace Lanvirex.Core.Enum;

public enum ElementType
{
}
