using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Lanvirex.Core.Enum;
namespace Lanvirex.Application
{

    /// <summary>
    /// 外供条码查询参数
    /// </summary>
    public class ProjSupplierBarcodeQueryInput : BasePageInput
    {
        /// <summary>
        /// 供应商编码
        /// </summary>
        public string SupplierNumber { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        public string SupplierName { get; set; }

        /// <summary>
        /// 所属物料编码
        /// </summary>
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 所属物料名称
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 条码
        /// </summary>
        public string Barcode { get; set; }
        
        /// <summary>
        /// 批次
        /// </summary>
        public string BatchNo { get; set; }
        /// <summary>
        /// 来源单号
        /// </summary>
        public string SrcBillNo { get; set; }
        /// <summary>
        /// 箱号
        /// </summary>
        public string BoxNo { get; set; }

        /// <summary>
        /// Optional review-state filter. Null returns both reviewed and unreviewed barcodes. The
        /// property name is spelled IsComfirmed, so request bodies must use that spelling, while
        /// the export row uses IsConfirmed.
        /// </summary>
        public bool? IsComfirmed { get; set; }

        /// <summary>
        /// Optional barcode status filter. Null means any status is returned.
        /// </summary>
        public BdBarcodeStatus? BarcodeStatus { get; set; }
    }

/// <summary>
/// 供应商条码查询输出参数
/// </summary>
public class ProjSupplierBarcodeQueryOutput
{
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
    /// 条码
    /// </summary>
    [ExporterHeader(DisplayName = "条码")]
    public string Barcode { get; set; }
    /// <summary>
    /// 来源单号
    /// </summary>
    [ExporterHeader(DisplayName = "采购订单号")]
    public string SrcBillNo { get; set; }
    /// <summary>
    /// 箱号
    /// </summary>
    [ExporterHeader(DisplayName = "箱号")]
    public string BoxNo { get; set; }
    /// <summary>
    /// 条码状态
    /// </summary>
    [ExporterHeader(DisplayName = "条码状态")]
    public BdBarcodeStatus BarcodeStatus { get; set; }
    /// <summary>
    /// 是否复核,可设置
    /// </summary>
    [ExporterHeader(DisplayName = "是否复核")]
    public bool? IsConfirmed { get; set; }

}
}
