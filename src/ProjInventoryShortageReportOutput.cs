using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Magicodes.IE.Core;
using Lanvirex.Core.Entity;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application
{
    /// <summary>
    /// Result row of the stock-shortage demand report, and also the Excel row shape for that
    /// report. Each ExporterHeader DisplayName becomes the Excel column caption. Properties marked
    /// IsIgnore, namely MaterialId, UnitName and UnitId, stay available to code but never appear in
    /// the exported sheet, so the export shows unit code but not unit name. Qty is the demanded
    /// quantity on the bill and InventoryQty is the stock held at the listed area and location. The
    /// two sit side by side so a reader can compare demand against stock for each batch and
    /// location. Id and Bill identify the source bill, and BillType tells a material requisition
    /// apart from a purchase request, as the query model's BillType describes.
    /// </summary>
    public class ProjInventoryShortageReportOutput
    {
        /// <summary>
        /// 单据Id
        /// </summary>
        [ExporterHeader(DisplayName = "单据Id")]
        public long Id { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [ExporterHeader(DisplayName = "单据类型")]
        public string BillType { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "单据编号")]
        public string Bill { get; set; }

        /// <summary>
        /// 物料Id
        /// </summary>
        [ExporterHeader(DisplayName = "物料Id", IsIgnore = true)]
        public long MaterialId { get; set; }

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
        /// 批号
        /// </summary>
        [ExporterHeader(DisplayName = "批号")]
        public string BatchNo { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [ExporterHeader(DisplayName = "数量")]
        public decimal Qty { get; set; }

        /// <summary>
        /// 单位编码
        /// </summary>
        [ExporterHeader(DisplayName = "单位编码")]
        public string UnitNumber { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        [ExporterHeader(DisplayName = "单位名称", IsIgnore = true)]
        public string UnitName { get; set; }
        /// <summary>
        /// 单位Id
        /// </summary>
        [ExporterHeader(DisplayName = "单位Id", IsIgnore = true)]
        public long UnitId { get; set; }

        /// <summary>
        /// 班组
        /// </summary>
        [ExporterHeader(DisplayName = "班组")]
        public string WorkGroup { get; set; }

        /// <summary>
        /// 库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "库区编码")]
        public string WhAreaNumber { get; set; }

        /// <summary>
        /// 库区名称
        /// </summary>
        [ExporterHeader(DisplayName = "库区名称")]
        public string WhAreaName { get; set; }

        /// <summary>
        /// 库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "库位编码")]
        public string WhLocNumber { get; set; }

        /// <summary>
        /// 库位名称
        /// </summary>
        [ExporterHeader(DisplayName = "库位名称")]
        public string WhLocName { get; set; }

        /// <summary>
        /// 库存数量
        /// </summary>
        [ExporterHeader(DisplayName = "库存数量")]
        public decimal InventoryQty { get; set; }
    }

    /// <summary>
    /// 分析库存缺货需求使用
    /// </summary>
    public class InventoryShortageDto
    {
        /// <summary>
        /// 单据Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 源单号
        /// </summary>
        public string SrcBillNo { get; set; }

        /// <summary>
        /// 源单类型
        /// </summary>
        public string SrcBillType { get; set; }

        /// <summary>
        /// 班组
        /// </summary>
        public string WorkGroup { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// 物料Id
        /// </summary>
        public long MaterialId { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }


        /// <summary>
        /// 单位编码
        /// </summary>
        public string UnitNumber { get; set; }

    }
}
