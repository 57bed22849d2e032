namespace Lanvirex.Core.Entity;

public class ProjDeliveryEntry : EntryEntityBase
{
    public int Seq { get; set; }
    public long BarcodeId { get; set; }
    public decimal Qty { get; set; }
    public long Id { get; set; }
}
