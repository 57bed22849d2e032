namespace Lanvirex.Core.Enum;

public enum BdContainerLogType
{
}
