using Admin.NET.Core;

namespace Lanvirex.Application;

/// <summary>
/// Exd调拨报表输入参数
/// </summary>
public class ProjPrisalorTransferReportInput : BasePageInput
{
    /// <summary>
    /// 单据编号
    /// </summary>
    public string OrderNo { get; set; }
    
    /// <summary>
    /// 供应商编码
    /// </summary>
    public string SupplierNumber { get; set; }
    
    /// <summary>
    /// 供应商名称
    /// </summary>
    public string SupplierName { get; set; }
    
    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }
    
    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }
    
    /// <summary>
    /// 库区名
    /// </summary>
    public string WhAreName { get; set; }
    
    /// <summary>
    /// 批次
    /// </summary>
    public string BatchNo { get; set; }
    
    /// <summary>
    /// 是否推送
    /// </summary>
    public bool? IsPush { get; set; }
}
