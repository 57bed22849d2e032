namespace Lanvirex.Core.Entity;

public class StkTransferEntry : EntryEntityBase
{
    public long Id { get; set; }
    public decimal Qty { get; set; }
    public string BatchNo { get; set; }
    public int Seq { get; set; }
    public DateTime? ProduceDate { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public long SrcBillId { get; set; }
    public long SrcBillEntryId { get; set; }
    public string EsEntryId { get; set; }
    public int? MaterialId { get; set; }
    public int? SrcWhAreaId { get; set; }
    public int? DestWhAreaId { get; set; }
    public long SrcWhLocId { get; set; }
    public long DestWhLocId { get; set; }
    public int? UnitId { get; set; }
    public int? OwnerId { get; set; }
    public int GrossWeight { get; set; }
    public int PackingVolume { get; set; }
    public decimal PackingQty { get; set; }
}
