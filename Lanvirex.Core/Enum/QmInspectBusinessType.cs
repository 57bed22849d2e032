/*
 * Inspection business kinds 0 to 3 in declaration order: first, patrol, last and repair.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>检验业务类型</summary>
public enum QmInspectBusinessType
{
    [Description("首检")] FirstInspect,
    [Description("巡检")] InspectionInspect,
    [Description("末检")] LastInspect,
    [Description("维修")] Repair,
}
