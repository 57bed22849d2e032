using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class QmInspect
{
    public long Id { get; set; }
    public long MaterialId { get; set; }
    public DocumentStatus DocumentStatus { get; set; }
    public string Memo { get; set; }
    public QmInspectBusinessType BusinessType { get; set; }
    public long CustomerId { get; set; }
    public long SupplierId { get; set; }
    public string OperNo { get; set; }
    public long OperId { get; set; }
    public long UnitId { get; set; }
    public decimal InspectQty { get; set; }
    public string BatchNo { get; set; }
    public string OrderBillNo { get; set; }
    public string SrcBillKey { get; set; }
    public string SrcBillNo { get; set; }
    public int SrcBillEntrySeq { get; set; }
    public long SrcBillId { get; set; }
    public long SrcBillEntryId { get; set; }
    public string InspectType { get; set; }
    public string InspectResult { get; set; }
    public string InspectHandle { get; set; }
    public long ReworkOperId { get; set; }
    public DateTime InspectTime { get; set; }
    public int QualifiedQty { get; set; }
    public decimal UnqualifiedQty { get; set; }
    public long InspectEmpId { get; set; }
    public long OperEmpId { get; set; }
    public long EquipmentId { get; set; }
    public string OutSrcBillNo { get; set; }
    public long InspectItemId { get; set; }
    public string Picture1 { get; set; }
    public string Picture2 { get; set; }
    public string Picture3 { get; set; }
    public decimal SamplingQty { get; set; }
    public long LineId { get; set; }
    public List<QmInspectEntry> Entries { get; set; }
    public List<QmInspectBarcodeEntry> BarcodeEntries { get; set; }
    public string BillNo { get; set; }
}
