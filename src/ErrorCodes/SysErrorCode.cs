using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

[ErrorCodeType]
public enum SysErrorCode
{
    SysReportTemplate1001,
    SysReportTemplate1002,
    SysReportTemplate1003,
    SysReportTemplate1004,
    SysReportTemplate1005,
    SysModelBar1001,
    SysModelBar1002,
    SysModelBar1003,
    SysThirdAccess1000,
    SysThirdAccess1001,
}
