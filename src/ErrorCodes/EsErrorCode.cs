using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

[ErrorCodeType]
public enum EsErrorCode
{
    ES_1002,
    Es1002,
    Es1000,
    Es1001,
    ES_1000,
    ES_1001,
}
