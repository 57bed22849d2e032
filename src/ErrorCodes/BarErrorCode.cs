using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

[ErrorCodeType]
public enum BarErrorCode
{
    BarAdjust1004,
    BarAdjust1001,
    BarAdjust1000,
    BarAdjust1002,
    BarAdjust1003,
    BarModel1000,
    BarModel1002,
    BarModel1003,
    BarBarcode1000,
    BarBarcode1001,
    BarBarcode1002,
    BarBarcode1003,
    BarPackage1005,
    BarBarcode1005,
    BarBarcode1006,
    BarBarcode1007,
    BarBarcode1008,
}
