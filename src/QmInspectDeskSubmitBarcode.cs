namespace Lanvirex.Application;

/// <summary>
/// 提交条码检验项输入
/// </summary>
public class QmInspectDeskSubmitBarcode
{
    /// <summary>
    /// 条码主键
    /// </summary>
    public long BarcodeId { get; set; }

    /// <summary>
    /// 检验数量
    /// </summary>
    public decimal InspectQty { get; set; }

    /// <summary>
    /// 不良数量
    /// </summary>
    public decimal UnqualifiedQty { get; set; }

    /// <summary>
    /// 缺陷原因主键
    /// </summary>
    public long? DefectReasonId { get; set; }
}
