/*
 * Request body for submitting an inspection: one header object, a list of detail rows and an
 * optional flag. The header mostly mirrors the inspect output row, but it carries several values
 * as strings, such as the dates and the result. It also makes ids and quantities nullable, so
 * values that are not sent bind as null.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application
{
    public class QmIQCInspectSubmitInput
    {
        /// <summary>
        /// 表头数据
        /// </summary>
        public HeadData headData { get; set; }

        /// <summary>
        /// 表体数据
        /// </summary>
        public List<DetailsData> detailsData { get; set; }

        /// <summary>
        /// 是否来自 来料页面的保存
        /// </summary>
        public bool? isSavePlan { get; set; }

    }

    public class HeadData
    {
        public string BarCode { get; set; }

        public string Code { get; set; }
        
        public decimal? DefectiveQty { get; set; }
        
        /// <summary>
        /// The result is held as a string here, while the output type uses the IQCResult enum, so
        /// any conversion between the two happens outside these classes.
        /// </summary>
        public string IQCResult { get; set; }

        public decimal? IncomingQty { get; set; }

        public long? InspectMaterialCategoryId { get; set ; }

        public string InspectMaterialCategoryNumber { get; set; }

        public string InspectMaterialCategoryName { get; set; }

        public string InspectionBasis { get; set; }

        public string InspectionStandard { get; set; }

        public DateTime? InspectionTime { get; set; }

        public bool? IsNew { get; set; }

        public long? MaterialId { get; set; }

        public string MaterialNumber { get; set; }

        public string MaterialName { get; set; }

        public string Memo { get; set; }

        public string MRBAdjudicationResultStr { get; set; }

        public string NoticeEsBillNo { get; set; }

        public string PlanMemo { get; }

        /// <summary>
        /// ReceiveDate and ProductionDate are strings, unlike InspectionTime, so any text is
        /// accepted when the request is bound and no date format is enforced.
        /// </summary>
        public string ReceiveDate { get; set; }
        public string DrawingUrl { get; set; }
        public string SampleUrl { get; set; }

        public decimal? SamplingQty { get; set; }

        public long? SupplierId { get; set; }

        public string SupplierNumber { get; set; }

        public string SupplierName { get; set; }

        public string SupplierMaterial { get; set; }

        public string InspectPlan { get; set; }

        public string BillType { get; set; }

        public string ReceiveBillNo { get; set; }

        public bool? IsMrbAdjudication { get; set; }

        public string BillNo { get; set; }

        public string ProductionDate { get; set; }

        public long? WarehouseId { get; set; }

        public string VersionNumber { get; set; }

        public long? ReceiveEntryId { get; set; }

        public long? InspectPlanId { get; set; }

        public long? InspectionReportId { get; set; }

        public QmInspectionReportStatus? ReportStatus { get; set; }

        public string DefectiveImage { get; set; }
        public string DefectiveImageId { get; set; }
    }

    public class DetailsData
    {
        public int? Seq { get; set; }
        public int? InspectItemSeq { get; set; }
        public string Image { get; set; }
        public string InspectContent { get; set; }
        public InspectItem? InspectItem { get; set; }
        /// <summary>
        /// The limits, actual test value and standard value are all strings, so any numeric
        /// comparison must parse them first.
        /// </summary>
        public string InspectToplimit { get; set; }
        public string InspectLowlimit { get; set; }

        public long? InspectMaterialCategoryEntryId { get; set; }
        public string ActualTest { get; set; }
        public string InspectStdValue { get; set; }
        public string InspectWay { get; set; }
        public string JudgmentResult { get; set; }
        public string Memo { get; set; }
        public string Tool { get; set; }
        public long? UnitId { get; set; }
        /// <summary>
        /// Unit holds a whole BdUnit object alongside the UnitId key, and nothing in this class
        /// keeps the two consistent.
        /// </summary>
        public BdUnit Unit { get; set; }
    }
}
