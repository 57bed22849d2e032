using Furion.FriendlyException;

namespace Lanvirex.Application;

[ErrorCodeType]
public enum PrdErrorCode
{
    PrdMi1006,
    PrdMi1005,
    PrdMi1007,
    PrdDispatch1001,
    PrdOperReportDesk1001,
    PrdOperReportDesk1000,
    PrdOperReportDesk1002,
    PrdDispatch1002,
    PrdDispatch1003,
}
