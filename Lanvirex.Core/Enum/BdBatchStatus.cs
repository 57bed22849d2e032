namespace Lanvirex.Core.Enum;

public enum BdBatchStatus
{
    Normal,
    正常,
    Use,
    Enable,
}
