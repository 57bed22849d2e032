using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

[ErrorCodeType]
public enum BaseErrorCode
{
    BaseBd1002,
    Base1000,
    BaseBd1003,
    BaseBill1004,
    BaseBill1006,
    BaseBill1002,
    BaseBill1003,
    BaseBill1000,
    BaseBill1001,
    BaseBill1007,
    Base1008,
    Base1003,
    Base1002,
    BaseBd1000,
    BaseBd1001,
    BaseBd1004,
    BaseBdService1000,
    Base1001,
}
