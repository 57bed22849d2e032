/*
 * Each Chinese name aliases an English member, so 混合入库 and GouDiaoIn are both 0, on up to
 * PackageOut at 3.
 */
namespace Lanvirex.Core.Enum.Plc;

/// <summary>
/// 出入库点位的业务类型（BdStockTypeMaintenance.BusinessType）；中文名是看板里用的同一取值
/// </summary>
public enum OpcBusinessType
{
    GouDiaoIn = 0,
    混合入库 = GouDiaoIn,
    GouDiaoOut = 1,
    混合入库反馈 = GouDiaoOut,
    PackageIn = 2,
    包装入库出库 = PackageIn,
    PackageOut = 3,
    包装入库出库反馈 = PackageOut,
}
