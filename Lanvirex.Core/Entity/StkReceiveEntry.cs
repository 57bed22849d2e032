namespace Lanvirex.Core.Entity;

public class StkReceiveEntry : EntryEntityBase
{
    public int Qty { get; set; }
    public int MadeQty { get; set; }
    public int CheckQty { get; set; }
    public int RefuseQty { get; set; }
    public int ReceiveQty { get; set; }
    public long EntryId { get; set; }
    public dynamic EsEntryId { get; set; }
    public long SrcBillId { get; set; }
    public long SrcBillEntryId { get; set; }
    public decimal InQty { get; set; }
    public decimal RemainInQty { get; set; }
    public int? MaterialId { get; set; }
    public int GrossWeight { get; set; }
    public int PackingVolume { get; set; }
    public decimal PackingQty { get; set; }
    public decimal Price { get; set; }
    public int TotalPrice { get; set; }
    public dynamic Seq { get; set; }
    public dynamic BatchNo { get; set; }
    public dynamic ProduceDate { get; set; }
    public dynamic ExpiryDate { get; set; }
    public int? UnitId { get; set; }
    public int? OwnerId { get; set; }
    public int? WhAreaId { get; set; }
    public long WhLocId { get; set; }
    public int SrcBillEntrySeq { get; set; }
}
