namespace Lanvirex.Application;

/// <summary>
/// 生产订单报工卡开工信息参数
/// </summary>
public class PrdOperReportDeskStartWorkInfo
{
    /// <summary>
    /// 派工单ID
    /// </summary>
    public long DispatchId { get; set; }

    /// <summary>
    /// 操作员id
    /// </summary>
    public long OperEmpId { get; set; }

    /// <summary>
    /// 线体id
    /// </summary>
    public long? EquipmentId { get; set; }

    /// <summary>
    /// 开工刀具
    /// </summary>
    public List<long> CutterIds { get; set; }

    /// <summary>
    /// 开工的条码档案id
    /// </summary>
    public long? BarcodeId { get; set; }
}
