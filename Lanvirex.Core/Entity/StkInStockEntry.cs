namespace Lanvirex.Core.Entity;

public class StkInStockEntry : EntryEntityBase
{
    public int Seq { get; set; }
    public long? MaterialId { get; set; }
    public string BatchNo { get; set; }
    public DateTime? ProduceDate { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public long? SrcWhAreaId { get; set; }
    public long? SrcWhLocId { get; set; }
    public long DestWhAreaId { get; set; }
    public long DestWhLocId { get; set; }
    public decimal Qty { get; set; }
    public long? UnitId { get; set; }
    public long? ContainerId { get; set; }
    public long? OwnerId { get; set; }
    public long AuxPropValueId { get; set; }
    public decimal GrossWeight { get; set; }
    public decimal PackingVolume { get; set; }
    public int PackingQty { get; set; }
    public decimal Price { get; set; }
    public decimal TotalPrice { get; set; }
    public string SrcBillKey { get; set; }
    public string SrcBillNo { get; set; }
    public int SrcBillEntrySeq { get; set; }
    public long SrcBillId { get; set; }
    public long SrcBillEntryId { get; set; }
    public long SrcTaskId { get; set; }
    public long SrcTaskEntryId { get; set; }
    public static decimal AuxPropValue { get; set; }
    public string EsEntryId { get; set; }
}
