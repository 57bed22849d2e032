/*
 * Its single member Replace is 0, which is also the default value.
 */
namespace Lanvirex.Core.Enum;

public enum OpQtyType
{
    Replace,
}
