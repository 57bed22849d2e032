namespace Lanvirex.Core.Enum.Plc;

/// <summary>
/// 出入库业务方向（BdStockTypeMaintenance.InOutBiz）
/// </summary>
public enum OpcInOutBiz
{
    入库 = 0,
    出库 = 1,
}
