namespace Lanvirex.Core.Enum;

public enum LoginResultType
{
}
