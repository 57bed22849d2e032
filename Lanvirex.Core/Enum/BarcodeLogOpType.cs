/*
 * Two operation types, In 0 and Out 1, set by declaration order.
 */
namespace Lanvirex.Core.Enum;

public enum BarcodeLogOpType
{
    In,
    Out,
}
