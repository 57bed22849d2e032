/*
 * Stores one incoming inspection report: warehouse, plan, material and supplier, the receipt it
 * came from, the incoming, sampling and defective quantities, the IQC result and the MRB review
 * outcome, with item results as child entries. Several receipt and date fields are plain strings
 * rather than typed values. IsEnableMRB, MRBBillNo and MRBAdjudicationResult keep the review link
 * and its outcome on the report itself.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity.Qm;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>IQC 检验报告：一次来料检验的结果，可发起 MRB 评审</summary>
[SugarTable(null, "检验报告")]
public class QmInspectionReport : BillEntityBase
{
    public QmInspectionReportBusinessType BusinessType { get; set; }
    public QmInspectionReportStatus Status { get; set; }
    public long WarehouseId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WarehouseId))]
    public BdWarehouse Warehouse { get; set; }
    /// <summary>检验方案单号</summary>
    public string QmInspectPlan { get; set; }
    /// <summary>
    /// InspectPlanId is nullable and the plan bill number is stored separately as text, so either
    /// can be set without the other.
    /// </summary>
    public long? InspectPlanId { get; set; }
    public long InspectMaterialCategoryId { get; set; }
    public long? MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public long? SupplierId { get; set; }
    /// <summary>修改前的供应商（换供应商时用来搬图片）</summary>
    public long? BeforeSupplierId { get; set; }
    /// <summary>
    /// This navigation follows SupplierId, not BeforeSupplierId, so no supplier object is loaded
    /// for the previous supplier.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(SupplierId))]
    public BdSupplier Supplier { get; set; }
    public string SupplierPartNumber { get; set; }
    public string Standard { get; set; }
    public string InspectionBasis { get; set; }
    public string PurchaseOrderBillNo { get; set; }
    public string ReceiveBillNo { get; set; }
    public string StkReceiveBillNo { get; set; }
    public long? ReceiveEntryId { get; set; }
    /// <summary>
    /// ReceiveDate and ProductionDate are strings, so any date comparison needs parsing.
    /// </summary>
    public string ReceiveDate { get; set; }
    public string ProductionDate { get; set; }
    public decimal? IncomingQty { get; set; }
    public decimal SamplingQty { get; set; }
    public decimal? DefectiveQty { get; set; }
    public bool IsEnableMRB { get; set; }
    public string MRBBillNo { get; set; }
    public MRBAdjudicationResult? MRBAdjudicationResult { get; set; }
    public IQCResult IQCResult { get; set; }
    public bool IsNew { get; set; }
    /// <summary>免检</summary>
    public bool IsExamination { get; set; }
    public long? InspectorId { get; set; }
    public string InspectorUserName { get; set; }
    public DateTime InspectionTime { get; set; }
    /// <summary>
    /// DefectiveImage and DefectiveImageId are separate text columns; nothing here keeps them in
    /// step with the image rows that point back through ReportId.
    /// </summary>
    public string DefectiveImage { get; set; }
    /// <summary>不良图片 Id，逗号分隔</summary>
    public string DefectiveImageId { get; set; }
    /// <summary>检验员所属组织（报表用）</summary>
    [SugarColumn(IsIgnore = true)]
    public SysOrg SysOrg { get; set; }
    /// <summary>
    /// Loads item results whose Id equals this report's primary key.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(QmInspectionReportEntry.Id))]
    public List<QmInspectionReportEntry> Entries { get; set; }
}
