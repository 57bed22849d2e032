using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

[ErrorCodeType]
public enum BdErrorCode
{
    BdMaterial1000,
    BdMaterialGroup1002,
    BdMaterialGroup1003,
    BdMaterialGroup1004,
    BdMaterialGroup1001,
    BdAuxPropType1000,
    BdBatchFile1001,
    BdBatchFile1002,
}
