using Lanvirex.Core.Enum.Qm;

namespace Lanvirex.Core.Entity.Qm;

public class QmInspectionReport : BillEntityBase
{
    public List<object> Entries { get; set; }
    public long Id { get; set; }
    public QmInspectionReportBusinessType BusinessType { get; set; }
    public string BillNo { get; set; }
    public long WarehouseId { get; set; }
    public string DocumentStatus { get; set; }
    public DateTime Date { get; set; }
    public QmInspectionReportStatus Status { get; set; }
    public string QmInspectPlan { get; set; }
    public long? MaterialId { get; set; }
    public long InspectMaterialCategoryId { get; set; }
    public string Standard { get; set; }
    public string InspectionBasis { get; set; }
    public long? SupplierId { get; set; }
    public string PurchaseOrderBillNo { get; set; }
    public string ReceiveBillNo { get; set; }
    public decimal? IncomingQty { get; set; }
    public bool IsEnableMRB { get; set; }
    public bool IsNew { get; set; }
    public long InspectorId { get; set; }
    public string InspectorUserName { get; set; }
    public DateTime InspectionTime { get; set; }
    public decimal SamplingQty { get; set; }
    public string MRBAdjudicationResult { get; set; }
    public IQCResult IQCResult { get; set; }
    public bool DefectiveQty { get; set; }
    public string ReceiveDate { get; set; }
    public string ProductionDate { get; set; }
    public DateTime CreateTime { get; set; }
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
    public string StkReceiveBillNo { get; set; }
    public long? ReceiveEntryId { get; set; }
    public string DefectiveImage { get; set; }
    public string? DefectiveImageId { get; set; }
    public long? InspectPlanId { get; set; }
    public string Memo { get; set; }
    public bool IsExamination { get; set; }
    public string SupplierPartNumber { get; set; }
    public DateTime? UpdateTime { get; set; }
    public long UpdateUserId { get; set; }
    public string UpdateUserName { get; set; }
}
