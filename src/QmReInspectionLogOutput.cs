/*
 * Describes one row of the monthly re-inspection Excel report. The service's query fills each
 * property from a log record and its material, warehouse, area and location, and Magicodes'
 * ExcelExporter then writes the list out. The ExporterHeader attributes shape the sheet:
 * properties marked IsIgnore are left out, and the rest are placed by ColumnIndex, from material
 * code at 1 to Org at 11, under the given Chinese headings.
 */
using Magicodes.ExporterAndImporter.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application
{
    /// <summary>
    /// Plain carrier with no logic; nullable ids and quantities allow records whose source column
    /// holds no value.
    /// </summary>
    public class QmReInspectionLogOutput
    {
        /// <summary>
        /// Ids are carried for mapping but hidden from the sheet, like every other IsIgnore column.
        /// </summary>
        [ExporterHeader(DisplayName = "主键Id", IsIgnore = true)]
        public long Id { get; set; }
        [ExporterHeader(DisplayName = "物料Id", IsIgnore = true)]
        public long? MaterialId { get; set; }
        /// <summary>
        /// ColumnIndex sets sheet order; with the ignored properties dropped, indexes 1 to 11 leave
        /// no gaps, so material code is the first column.
        /// </summary>
        [ExporterHeader(DisplayName = "物料编码", ColumnIndex = 1)]
        public string MaterialNumber { get; set; }

        /// <summary>
        /// The name is filled by the query but ignored here, so the sheet identifies material by
        /// code alone.
        /// </summary>
        [ExporterHeader(DisplayName = "物料名称", IsIgnore = true)]
        public string MaterialName { get; set; }

        /// <summary>
        /// No warehouse field is exported; only the location and area codes (columns 2 and 3) place
        /// the stock.
        /// </summary>
        [ExporterHeader(DisplayName = "仓库Id", IsIgnore = true)]
        public long? WarehouseId { get; set; }
        [ExporterHeader(DisplayName = "仓库编码", IsIgnore = true)]
        public string WarehouseNumber { get; set; }

        [ExporterHeader(DisplayName = "仓库名称", IsIgnore = true)]
        public string WarehouseName { get; set; }
        /// <summary>
        /// 库位id
        /// </summary>
        [ExporterHeader(DisplayName = "库位Id", IsIgnore = true)]
        public long? WhLocId { get; set; }

        /// <summary>
        /// 库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "库位编码", ColumnIndex = 2)]
        public string WhLocNumber { get; set; }

        /// <summary>
        /// 库位名称
        /// </summary>
        [ExporterHeader(DisplayName = "库位名称", IsIgnore = true)]
        public string WhLocName { get; set; }
        /// <summary>
        /// 库区id
        /// </summary>
        [ExporterHeader(DisplayName = "库区Id", IsIgnore = true)]
        public long? WhAreaId { get; set; }

        /// <summary>
        /// 库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "库区编码", ColumnIndex = 3)]
        public string WhAreaNumber { get; set; }

        /// <summary>
        /// 库区名称
        /// </summary>
        [ExporterHeader(DisplayName = "库区名称", IsIgnore = true)]
        public string WhAreaName { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        [ExporterHeader(DisplayName = "批次", ColumnIndex = 4)]
        public string LotNo { get; set; }
        /// <summary>
        /// 在手
        /// </summary>
        [ExporterHeader(DisplayName = "在手数量", ColumnIndex = 5)]
        public decimal? OhdQty { get; set; }
        /// <summary>
        /// 检验数量
        /// </summary>
        [ExporterHeader(DisplayName = "检验数量", ColumnIndex = 6)]
        public decimal? InspectQty { get; set; }
        /// <summary>
        /// 检验日期
        /// </summary>
        [ExporterHeader(DisplayName = "检验时间", ColumnIndex = 7)]
        public string InspectDate { get; set; }
        /// <summary>
        /// 检验结果
        /// </summary>
        [ExporterHeader(DisplayName = "检验结果", ColumnIndex = 8)]
        public InspectionResult? InspectResult { get; set; }
        /// <summary>
        /// 检验人
        /// </summary>
        [ExporterHeader(DisplayName = "检验人", ColumnIndex = 9)]
        public string InspectorUserName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [ExporterHeader(DisplayName = "检验备注", ColumnIndex = 10)]
        public string InspectComment { get; set; }
        /// <summary>
        /// 组织Org
        /// </summary>
        [ExporterHeader(DisplayName = "Org", ColumnIndex = 11)]
        public string Org { get; set; }
    }
}
