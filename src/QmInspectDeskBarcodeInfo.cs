using Admin.NET.Core;
using Lanvirex.Core.Entity;


namespace Lanvirex.Application;

/// <summary>
/// 质量检验 - 条码反馈信息
/// </summary>
public class QmInspectDeskBarcodeInfo
{
    /// <summary>
    /// 条码主键
    /// </summary>
    public long? BarcodeId { get; set; }
    
    /// <summary>
    /// 条码
    /// </summary>
    public string Barcode { get; set; }
    
    /// <summary>
    /// 数量
    /// </summary>
    public decimal Qty { get; set; }
    
    /// <summary>
    /// 检验数量
    /// </summary>
    public decimal InspectQty { get; set; }

    /// <summary>
    /// 不良原因
    /// </summary>
    [CustomSerializeFields(true)]
    public QmDefectReason DefectReason { get; set; }
}
