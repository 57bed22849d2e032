using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

[ErrorCodeType]
public enum EngErrorCode
{
    EngEquipment1000,
    EngOper1000,
    EngDocumentGroup1002,
    EngDocumentGroup1005,
    EngDocument1013,
    EngDocumentGroup1008,
    EngDocumentGroup1003,
    EngDocumentGroup1004,
    EngDocumentGroup1006,
    EngDocumentGroup1007,
    EngDocument1010,
    EngDocumentGroup1001,
    EngDocument1011,
    EngDocument1008,
    EngDocument1012,
    EngDocument1001,
    EngDocument1002,
    EngDocument1003,
    EngDocument1004,
    EngDocument1005,
    EngDocument1006,
    EngDocument1007,
    EngDocument1009,
}
