namespace Lanvirex.Core.Enum;

public enum StkReceiveStatus
{
}
