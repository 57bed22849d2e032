/*
 * Paging input for the pump usage report, filtered by pump number and name.
 */
using OpcDemo.Report;

namespace Lanvirex.Application;

/// <summary>
/// 泵使用情况统计表输入
/// </summary>
public class OpcPumpReportInput : OpcBasePageInput
{
    public string PumpNumber { get; set; }
    public string PumpName { get; set; }
}
