using System.ComponentModel;

namespace Lanvirex.Application.ExternalSystem.Dto;

/// <summary>
/// 机器接口1新条码入参
/// </summary>
public class MachineInterface1Input
{
    /// <summary>
    ///SN码
    /// </summary>
    public string Sn { get; set; } = null!;

    /// <summary>
    ///LOT=BATCHCODE=成品批次=工单批次（用于产线上料核对是否上料正确）
    /// </summary>
    public string Batchcode { get; set; } = null!;

    /// <summary>
    ///成品检测结果，1-OK,2-NG
    /// </summary>
    public string Result { get; set; } = null!;

    /// <summary>
    ///成品分档：A级、B级（暂时用不上）
    /// </summary>
    public string Grade { get; set; } = null!;
    /// <summary>
    ///K值
    /// </summary>
    public string KValue  { get; set; } = null!;

    /// <summary>
    ///耐压测试时间
    /// </summary>
    public string TestDate { get; set; } = null!;

    /// <summary>
    ///耐压测试电压
    /// </summary>
    public string TestVoltage { get; set; } = null!;

    /// <summary>
    ///耐压测试电阻
    /// </summary>
    public string TestResistance { get; set; } = null!;

    /// <summary>
    ///漏电流测试时间
    /// </summary>
    public string LFDate { get; set; } = null!;

    /// <summary>
    ///漏电流测试电压
    /// </summary>
    public string LFVoltage { get; set; } = null!;

    /// <summary>
    ///漏电流测试电阻
    /// </summary>
    public string LFResistancee { get; set; } = null!;

    /// <summary>
    ///漏电流测试电容
    /// </summary>
    public string LFCapacitance { get; set; } = null!;

    /// <summary>
    ///FA失效分析（NG显示原因,OK固定为“/”）
    /// </summary>
    public string Description { get; set; } = null!;
}
