/*
 * IQC report business kinds: FREE 0, IQCTEST 1, IcIn 2.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>IQC 报告业务类型</summary>
public enum QmInspectionReportBusinessType
{
    [Description("其他入库")] FREE,
    [Description("来料检验")] IQCTEST,
    [Description("IC入库")] IcIn,
}
