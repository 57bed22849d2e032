using Admin.NET.Core;

namespace Lanvirex.Application;

/// <summary>
/// 调拨单明细
/// </summary>
public class EsBillEntry
{
    /// <summary>
    /// 上游单据编码
    /// </summary>
    public string SourceBillNo { get; set; }
    
    /// <summary>
    /// 上游单据行号
    /// </summary>
    public string SourceBillEntrySeq { get; set; }
    
    /// <summary>
    /// 数量
    /// </summary>
    public decimal Qty { get; set; }
    
    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }
    
    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }
    
    /// <summary>
    /// 批次
    /// </summary>
    public string BatchNo { get; set; }
}
