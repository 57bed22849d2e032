/*
 * Flat read model for one incoming-quality inspection row. It joins receive bill header and entry
 * data with supplier, material, warehouse, location and inspection report fields into a single
 * object. Each id sits beside its number and name strings, so a row can be shown without further
 * lookups.
 */
using Lanvirex.Core.Enum;

namespace Lanvirex.Application
{
    public class QmIQCInspectOutput
    {
        public long Id { get; set; }
        public long EntryId { get; set; }
        public string ReceiveBillNo { get; set; }
        public string NoticeEsBillNo { get; set; }
        public DateTime? Date { get; set; }
        public long SupplierId { get; set; }
        public string SupplierNumber { get; set; }
        public string SupplierName { get; set; }
        public long MaterialId { get; set; }
        public string MaterialNumber { get; set; }
        public string MaterialName { get; set; }
        public decimal Qty { get; set; }
        public string InspectorUserName { get; set; }
        public long WhLocId { get; set; }
        public string WhLocNumber { get; set; }
        public string WhLocName { get; set; }
        public string EntryMemo { get; set; }
        public string DrawingUrl { get; set; }
        public string SampleUrl { get; set; }
        /// <summary>
        /// IsNew is a plain bool, unlike ReportIsNew, which is nullable and so can be left unset.
        /// </summary>
        public bool IsNew { get; set; }
        public long InspectMaterialCategoryId { get; set; }
        public string InspectMaterialCategoryNumber { get; set; }
        public string InspectMaterialCategoryName { get; set; }
        public string BillNo { get; set; }
        public DocumentStatus DocumentStatus { get; set; }
        public string BillType { get; set; }
        public StkReceiveStatus Status { get; set; }
        public long WarehouseId { get; set; }
        public string WarehouseNumber { get; set; }
        public string WarehouseName { get; set; }
        public StkReceiveEntryStatus EntryStatus { get; set; }
        public string BatchNo { get; set; }
        public long WhAreaId { get; set; }
        public string WhAreaNumber { get; set; }
        public string WhAreaName { get; set; }
        public string UrgingReason { get; set; }
        public decimal InventoryQty { get; set; }
        public long ReceiveEntryId { get; set; }
        /// <summary>
        /// The report-related members are nullable while the receive and material members are not,
        /// so a row can carry a receive entry with no report values filled in.
        /// </summary>
        public long? InspectionReportId { get; set; }
        public QmInspectionReportStatus? ReportStatus { get; set; }
        public bool? IsInspection { get; set; }
        public bool? ReportIsNew { get; set; }
        public string DefectiveImage { get; set; }
        public string DefectiveImageId { get; set; }
        public bool? IsExamination { get; set; }
        /// <summary>
        /// This member uses the IQCResult enum type, whereas the submit input carries the same
        /// result as a string.
        /// </summary>
        public IQCResult? IQCResult { get; set; }
        public string SupplierPartNumber { get; set; }
    }
}
