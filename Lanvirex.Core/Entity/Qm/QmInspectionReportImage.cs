/*
 * Stores one uploaded image against a material, supplier and receipt line. IsDefective tells
 * defect images from incoming-material images, and a defect image is linked to a report through
 * ReportId and ReportBillNo.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity.Qm;

/// <summary>检验报告图片（来料图片与不良图片）</summary>
[SugarTable(null, "检验报告图片")]
public class QmInspectionReportImage : EntityTenant
{
    public string ImageName { get; set; }
    public string ImagePath { get; set; }
    public string Suffix { get; set; }
    public string ImageUrl { get; set; }
    public long MaterialId { get; set; }
    public long SupplierId { get; set; }
    public string ReceiveBillNo { get; set; }
    public string StkReceiveBillNo { get; set; }
    public long ReceiveEntryId { get; set; }
    public bool IsDefective { get; set; }
    /// <summary>作为不良图片挂到的检验报告</summary>
    public long? ReportId { get; set; }
    public string ReportBillNo { get; set; }
}
