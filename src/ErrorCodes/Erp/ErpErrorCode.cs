using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes.Erp;

[ErrorCodeType]
public enum ErpErrorCode
{
    ErpBaseService1000,
    ErpAccount1000,
    ERP_1000,
    ErpAccount1004,
    ErpAccount1001,
    ErpAccount1002,
}
