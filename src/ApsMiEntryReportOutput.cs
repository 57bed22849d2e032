/*
 * Flat row type describing one scheduled production entry for export to a spreadsheet by the
 * Magicodes exporter, whose ExporterHeader attribute on each property sets the column heading. It
 * holds only settable properties with no logic, so any values such as totals or rates must be
 * filled in by the code that builds the rows.
 */
using Magicodes.ExporterAndImporter.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application
{
    public class ApsMiEntryReportOutput
    {
        /// <summary>
        /// IsIgnore keeps Id out of the exported columns, so it stays available to code holding the
        /// row but never appears in the sheet.
        /// </summary>
        [ExporterHeader(IsIgnore = true)]
        public long Id { get; set; }

        [ExporterHeader(DisplayName = "制令单号")]
        public string MiBillNo { get; set; }

        [ExporterHeader(DisplayName = "外部系统单号")]
        public string EsBillNo { get; set; }

        [ExporterHeader(DisplayName = "产品编码")]
        public string MaterialNumber { get; set; }

        [ExporterHeader(DisplayName = "产品名称")]
        public string MaterialName { get; set; }

        [ExporterHeader(DisplayName = "规格型号")]
        public string MaterialSpec { get; set; }

        [ExporterHeader(DisplayName = "批号")]
        public string BatchNo { get; set; }

        /// <summary>
        /// These two columns hold enum values rather than free text, so the enum types fix their
        /// possible values.
        /// </summary>
        [ExporterHeader(DisplayName = "库存风险评估")]
        public ApsInventoryRiskStatus ApsInventoryRiskStatus { get; set; }

        [ExporterHeader(DisplayName = "交期风险评估")]
        public ApsDeliveryStatus ApsDeliveryStatus { get; set; }

        /// <summary>
        /// Nullable time fields can be left empty per row, unlike StartDate and EndDate, which are
        /// non-nullable and read as DateTime.MinValue when never assigned.
        /// </summary>
        [ExporterHeader(DisplayName = "订单交期")]
        public DateTime? DeliveryTime { get; set; }

        [ExporterHeader(DisplayName = "生产交期")]
        public DateTime? ProduceTime { get; set; }

        [ExporterHeader(DisplayName = "作业切换时间")]
        public decimal? JobSwitchTime { get; set; }

        [ExporterHeader(DisplayName = "排程日期")]
        public DateTime? Date { get; set; }

        [ExporterHeader(DisplayName = "排程数量")]
        public decimal Qty { get; set; }

        [ExporterHeader(DisplayName = "完工数量")]
        public decimal FinishQty { get; set; }

        [ExporterHeader(DisplayName = "工时（分钟）")]
        public decimal WorkingMinutes { get; set; }

        [ExporterHeader(DisplayName = "总共工时（分钟）")]
        public decimal TotalWorkingMinutes { get; set; }

        [ExporterHeader(DisplayName = "释放数量")]
        public decimal ReleaseQty { get; set; }

        [ExporterHeader(DisplayName = "累计完工数量")]
        public decimal TotalFinishQty { get; set; }

        [ExporterHeader(DisplayName = "创建时间")]
        public DateTime? CreateTime { get; set; }

        [ExporterHeader(DisplayName = "产线编码")]
        public string PrdLineNumber { get; set; }

        [ExporterHeader(DisplayName = "产线名称")]
        public string PrdLineName { get; set; }

        [ExporterHeader(DisplayName = "工单数量")]
        public decimal MoQty { get; set; }

        [ExporterHeader(DisplayName = "排程开始时间")]
        public DateTime StartDate { get; set; }

        [ExporterHeader(DisplayName = "排程完成时间")]
        public DateTime EndDate { get; set; }

        [ExporterHeader(DisplayName = "产线车间编码")]
        public string LineDepartmentNumber { get; set; }

        [ExporterHeader(DisplayName = "产线车间名称")]
        public string LineDepartmentName { get; set; }

        /// <summary>
        /// Nothing here derives CompletionRate from FinishQty, Qty or MoQty; it exports whatever
        /// value the caller set, defaulting to zero.
        /// </summary>
        [ExporterHeader(DisplayName = "完成率")]
        public decimal CompletionRate { get; set; }
    }
}
