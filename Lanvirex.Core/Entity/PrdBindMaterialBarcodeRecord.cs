/*
 * Flat log of one raw-material barcode bound to one finished barcode during an operation report.
 * Bill numbers, material numbers and names are stored as text next to the ids, so a row keeps its
 * text when those source rows change later. No navigation properties are declared.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>原材料条码绑定记录：成品条码在某次工序汇报时绑定的原材料条码</summary>
[SugarTable(null, "原材料条码绑定记录")]
public class PrdBindMaterialBarcodeRecord : EntityTenant
{
    public long OperReportId { get; set; }
    public string OperReportBillNo { get; set; }
    public long? DispatchId { get; set; }
    public long MiId { get; set; }
    public long MiEntryId { get; set; }
    public string MiBillNo { get; set; }
    public string EsBillNo { get; set; }
    public string OrderBillNo { get; set; }
    public long FinishedBarcodeId { get; set; }
    public string FinishedBarcode { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public long RawMaterialBarcodeId { get; set; }
    public string RawMaterialBarcode { get; set; }
    public string RawMaterialNumber { get; set; }
    public string RawMaterialName { get; set; }
    public decimal BindQty { get; set; }
    public int RowNo { get; set; }
    public string ReportEmpName { get; set; }
    public DateTime? FinishTime { get; set; }
}
