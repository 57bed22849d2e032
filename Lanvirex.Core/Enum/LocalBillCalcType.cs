/*
 * Its single member Sub is 0, which is also the default value.
 */
namespace Lanvirex.Core.Enum;

public enum LocalBillCalcType
{
    Sub,
}
