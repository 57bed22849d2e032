using System.ComponentModel.DataAnnotations;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

/// <summary>
/// 生产订单报工卡-扫码读取员工出参
/// </summary>
public class PrdOperReportDeskScanEmpOutput
{
    /// <summary>
    /// 是否员工
    /// </summary>
    public bool IsEmp { get; set; }

    /// <summary>
    /// 员工信息
    /// </summary>
    public BdEmployee Employee { get; set; }
}
