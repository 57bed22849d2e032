namespace Lanvirex.Core.Enum;

public enum BdContainerStatus
{
}
