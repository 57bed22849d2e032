/*
 * Two explicit types, then SUN_OF_4PL is 2 and 讯检Probe is 3 by order.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 库区类型
/// </summary>
public enum BdWhAreaType
{
    [Description("生产入库")]
    ProductionInStorage = 0,
    [Description("其他入库")]
    OtherInStorage = 1,
    SUN_OF_4PL,
    讯检Probe,
}
