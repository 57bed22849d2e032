namespace Lanvirex.Core.Entity;

public class BdBarcodeLog
{
    public int OpTranId { get; set; }
    public long BarcodeId { get; set; }
    public string Barcode { get; set; }
    public decimal OriginQty { get; set; }
    public decimal OpQty { get; set; }
    public long UnitId { get; set; }
    public string OriginStatus { get; set; }
    public string CurStatus { get; set; }
    public long MaterialId { get; set; }
    public string BatchNo { get; set; }
    public DateTime? ProduceDate { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public string RelBillKey { get; set; }
    public long RelBillId { get; set; }
    public long RelBillEntryId { get; set; }
    public string RelBillNo { get; set; }
    public string RelBillType { get; set; }
    public int RelBillEntrySeq { get; set; }
    public long SrcWhAreaId { get; set; }
    public long SrcWhLocId { get; set; }
    public long DestWhAreaId { get; set; }
    public long DestWhLocId { get; set; }
    public string OriginBarcodeJson { get; set; }
    public string SrcBillKey { get; set; }
    public string SrcBillType { get; set; }
    public long SrcBillId { get; set; }
    public long SrcBillEntryId { get; set; }
    public string SrcBillNo { get; set; }
    public int SrcBillEntrySeq { get; set; }
    public long CreateUserId { get; set; }
    public string? CreateUserName { get; set; }
    public DateTime? CreateTime { get; set; }
}
