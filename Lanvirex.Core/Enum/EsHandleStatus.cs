namespace Lanvirex.Core.Enum;

public enum EsHandleStatus
{
    Success,
}
