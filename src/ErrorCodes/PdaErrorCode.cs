using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes;

[ErrorCodeType]
public enum PdaErrorCode
{
    Pda1022,
    Pda1008,
    Pda1043,
    Pda1044,
    Pda1030,
    Pda1004,
    Pda1039,
    Pda1042,
    Pda1038,
    Pda1040,
    Pda1041,
    Pda1015,
    Pda1013,
    Pda1027,
    Pda1018,
    Pda1029,
    Pda1024,
    Pda1017,
    Pda1020,
    Pda1011,
    PDA_1015,
    PDA_1033,
    PDA_1035,
    Pda1019,
    Pda1016,
    Pda1014,
    Pda1023,
    Pda1033,
    Pda1034,
    Pda1036,
    Pda1037,
    PdaK3Cloud1001,
    PDA_1027,
    PDA_1018,
    PDA_1024,
    Bah,
}
