using Admin.NET.Core;
using Magicodes.ExporterAndImporter.Core;

namespace Lanvirex.Application;

/// <summary>
/// Exd调拨报表输出参数
/// </summary>
public class ProjPrisalorTransferReportOutput
{
    /// <summary>
    /// 单据编号
    /// </summary>
    [ExporterHeader(DisplayName = "订单号")]
    public string OrderNo { get; set; }
    
    /// <summary>
    /// 物料编码
    /// </summary>
    [ExporterHeader(DisplayName = "物料编码")]
    public string MaterialNumber { get; set; }
    
    /// <summary>
    /// 物料名称
    /// </summary>
    [ExporterHeader(DisplayName = "物料名称")]
    public string MaterialName { get; set; }
    
    /// <summary>
    /// 供应商编码
    /// </summary>
    [ExporterHeader(DisplayName = "供应商编码")]
    public string SupplierNumber { get; set; }
    
    /// <summary>
    /// 供应商名称
    /// </summary>
    [ExporterHeader(DisplayName = "供应商名称")]
    public string SupplierName { get; set; }
    
    /// <summary>
    /// 库区名
    /// </summary>
    [ExporterHeader(DisplayName = "库区")]
    public string WhAreaName { get; set; }
    
    /// <summary>
    /// 批次
    /// </summary>
    [ExporterHeader(DisplayName = "批次")]
    public string BatchNo { get; set; }
    
    /// <summary>
    /// 数量
    /// </summary>
    [ExporterHeader(DisplayName = "数量")]
    public decimal Qty { get; set; }
    
    /// <summary>
    /// 推送数量
    /// </summary>
    [ExporterHeader(DisplayName = "推送数量")]
    public decimal? PushQty { get; set; }
    
    /// <summary>
    /// 单据序号
    /// </summary>
    [ExporterHeader(DisplayName = "行号")]
    public int Seq { get; set; }
    
    /// <summary>
    /// Exd调拨单ID
    /// </summary>
    [ExporterHeader(DisplayName = "调拨单ID")]
    public long Id { get; set; }

    /// <summary>
    /// 物料ID
    /// </summary>
    [ExporterHeader(DisplayName = "MaterialId")]
    public long MaterialId { get; set; }
    
    /// <summary>
    /// 是否推送
    /// </summary>
    [ExporterHeader(DisplayName = "是否推送")]
    public bool? IsPush { get; set; }
}
