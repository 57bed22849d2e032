namespace Lanvirex.Core.Entity.Prd;

public class PrdBindMaterialBarcodeRecord
{
    public int OperReportId { get; set; }
    public long DispatchId { get; set; }
    public long MiId { get; set; }
    public long MiEntryId { get; set; }
    public long FinishedBarcodeId { get; set; }
    public string FinishedBarcode { get; set; }
    public long RawMaterialBarcodeId { get; set; }
    public string RawMaterialBarcode { get; set; }
    public int BindQty { get; set; }
    public int RowNo { get; set; }
    public string OperReportBillNo { get; set; }
    public string MiBillNo { get; set; }
    public string EsBillNo { get; set; }
    public string OrderBillNo { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public string RawMaterialNumber { get; set; }
    public string RawMaterialName { get; set; }
    public string ReportEmpName { get; set; }
    public DateTime? FinishTime { get; set; }
}
