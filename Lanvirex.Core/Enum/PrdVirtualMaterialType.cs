namespace Lanvirex.Core.Enum;

public enum PrdVirtualMaterialType
{
    虚拟件,
}
