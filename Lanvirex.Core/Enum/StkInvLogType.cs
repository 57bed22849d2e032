namespace Lanvirex.Core.Enum;

public enum StkInvLogType
{
    批次调整单_旧的_不足部分入库,
    批次调整单_新的_剩余部分出库,
    WarehouseOut,
    PreInOut,
    FinishedShip,
    MoveOut,
    MoveIn,
    ZzdczCk,
    ZzdzzRk,
    ZzdczRk,
    ZzdzzCk,
}
