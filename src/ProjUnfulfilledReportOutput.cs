/*
 * Describes one row of the unfulfilled report and which of its columns appear in the exported
 * sheet. Each property carries an ExporterHeader attribute that the Excel exporter reads.
 * Properties marked IsIgnore = true, such as the notice, entry and material ids, are left out of
 * the sheet but still travel with the row. The rest are written under their DisplayName.
 * Quantities are decimal, and CreateTime is nullable, so its cell can be empty.
 */
using Magicodes.ExporterAndImporter.Core;
using System;

namespace Lanvirex.Application
{
    /// <summary>
    /// The report service uses this type as its output type and passes a list of it straight to
    /// ExcelExporter. Changing a DisplayName or IsIgnore flag therefore changes the exported
    /// headers or columns directly.
    /// </summary>
    public class ProjUnfulfilledReportOutput
    {
        /// <summary>
        /// 出库通知单Id
        /// </summary>
        [ExporterHeader(DisplayName = "出库通知单Id", IsIgnore = true)]
        public long Id { get; set; }
        
        /// <summary>
        /// 出库通知单明细Id
        /// </summary>
        [ExporterHeader(DisplayName = "出库通知单明细Id", IsIgnore = true)]
        public long EntryId { get; set; }
        
        /// <summary>
        /// 配料单号
        /// </summary>
        [ExporterHeader(DisplayName = "KC7配料单号")]
        public string BillNo { get; set; }
        
        /// <summary>
        /// 单据类型
        /// </summary>
        [ExporterHeader(DisplayName = "单据类型", IsIgnore = true)]
        public string BillType { get; set; }
        
        /// <summary>
        /// 源单号
        /// </summary>
        [ExporterHeader(DisplayName = "源单号")]
        public string WorkBillNo { get; set; }
        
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
        [ExporterHeader(DisplayName = "物料名称", IsIgnore = true)]
        public string MaterialName { get; set; }
        
        /// <summary>
        /// 需求数
        /// </summary>
        [ExporterHeader(DisplayName = "需求数")]
        public decimal Qty { get; set; }
        
        /// <summary>
        /// 建发数
        /// </summary>
        [ExporterHeader(DisplayName = "建发数")]
        public decimal DiffQty { get; set; }
        
        /// <summary>
        /// 实发数
        /// </summary>
        [ExporterHeader(DisplayName = "实发数")]
        public decimal OutQty { get; set; }
        
        /// <summary>
        /// 组别
        /// </summary>
        [ExporterHeader(DisplayName = "组别")]
        public string WorkGroup { get; set; }
        
        /// <summary>
        /// 批次
        /// </summary>
        [ExporterHeader(DisplayName = "批次")]
        public string BatchNo { get; set; }
        
        /// <summary>
        /// 发料人
        /// </summary>
        [ExporterHeader(DisplayName = "发料人")]
        public string TaskUpdateUserName { get; set; }
        
        /// <summary>
        /// KC8 1D1
        /// </summary>
        [ExporterHeader(DisplayName = "KC8 1D1")]
        public decimal WhArea1D1 { get; set; }
        
        /// <summary>
        /// KC8Bin# Lot#QTY
        /// </summary>
        [ExporterHeader(DisplayName = "KC8Bin# Lot#QTY")]
        public string BinLotQTY { get; set; }
        
        /// <summary>
        /// 日期
        /// </summary>
        [ExporterHeader(DisplayName = "确认配料日期")]
        public DateTime Date { get; set; }
        
        /// <summary>
        /// 发料单
        /// </summary>
        [ExporterHeader(DisplayName = "发料单")]
        public string TaskBillNo { get; set; }
        
        
        /// <summary>
        /// 审核时间
        /// </summary>
        [ExporterHeader(DisplayName = "fapprovedate")]
        public DateTime? CreateTime { get; set; }
        
        /// <summary>
        /// 2D1或8D1缺料数
        /// </summary>
        [ExporterHeader(DisplayName = "2D1或8D1缺料数")]
        public decimal ShortageQty { get; set; }
    }
}
