namespace Lanvirex.Core.Enum;

public enum BdAuxPropTypeInputType
{
    Text,
    Select,
}
