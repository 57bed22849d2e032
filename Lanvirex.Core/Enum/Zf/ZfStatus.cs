namespace Lanvirex.Core.Enum.Zf;

public enum ZfStatus
{
}
