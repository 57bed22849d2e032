/*
 * Row shape of the inventory-by-supplier report, where each ExporterHeader attribute gives its
 * property an export column title; warehouse, area and location appear only by name, though the
 * matching input filters on their codes.
 */
using Magicodes.ExporterAndImporter.Core;

namespace Lanvirex.Application
{
    public class Proj1D1InventorySupplierReportOutput
    {
        [ExporterHeader(DisplayName = "供应商")]
        public string SupplierName { get; set; }

        [ExporterHeader(DisplayName = "供应商编码")]
        public string SupplierNumber { get; set; }

        [ExporterHeader(DisplayName = "物料名称")]
        public string MaterialName { get; set; }

        [ExporterHeader(DisplayName = "物料编码")]
        public string MaterialNumber { get; set; }

        [ExporterHeader(DisplayName = "批次")]
        public string BatchNo { get; set; }

        /// <summary>
        /// Qty is a nullable decimal here, so a row may carry no quantity at all.
        /// </summary>
        [ExporterHeader(DisplayName = "数量")]
        public decimal? Qty { get; set; }

        [ExporterHeader(DisplayName = "仓库")]
        public string WarehourseName { get; set; }

        [ExporterHeader(DisplayName = "库区")]
        public string WhAreaName { get; set; }

        [ExporterHeader(DisplayName = "库位")]
        public string WhLocName { get; set; }

        [ExporterHeader(DisplayName = "订单号")]
        public string SourceBillNo { get; set; }
    }
}
