namespace Lanvirex.Application;

/// <summary>
/// 条码记录输入参数
/// </summary>
public class BarBarcodeLogInput : BasePageInput
{
    /// <summary>
    /// 操作交易号
    /// </summary>
    public long? OpTranId { get; set; }

    /// <summary>
    /// 条码
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 操作类型
    /// </summary>
    public BarOpType? OpType { get; set; }

    /// <summary>
    /// 目标单号
    /// </summary>
    public string TargetBillNo { get; set; }

    /// <summary>
    /// 创建日期从
    /// </summary>
    public DateTime? CreateTimeBegin { get; set; }

    /// <summary>
    /// 创建日期至
    /// </summary>
    public DateTime? CreateTimeEnd { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>
    public string CreateUserName { get; set; }

    /// <summary>
    /// 物料内码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }
}
