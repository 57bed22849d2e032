/*
 * Its single member Finish is 0, which is also the default value.
 */
namespace Lanvirex.Core.Enum;

public enum MaterialBarcodeStatus
{
    Finish,
}
