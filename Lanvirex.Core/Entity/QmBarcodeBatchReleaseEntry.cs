namespace Lanvirex.Core.Entity;

public class QmBarcodeBatchReleaseEntry
{
    public long EntryId { get; set; }
    public int Id { get; set; }
    public int Seq { get; set; }
    public long BarcodeId { get; set; }
    public long MaterialId { get; set; }
    public long ApplyOperId { get; set; }
    public decimal ApplyQty { get; set; }
    public long MiId { get; set; }
    public string MiBillNo { get; set; }
    public long InspectId { get; set; }
    public string InspectBillNo { get; set; }
    public static string Barcode { get; set; }
    public static string ApplyOperName { get; set; }
    public static string Material { get; set; }
}
