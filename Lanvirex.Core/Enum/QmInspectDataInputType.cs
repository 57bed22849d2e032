namespace Lanvirex.Core.Enum;

public enum QmInspectDataInputType
{
}
