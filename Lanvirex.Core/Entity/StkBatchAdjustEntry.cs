namespace Lanvirex.Core.Entity;

public class StkBatchAdjustEntry
{
    public static long MaterialId { get; set; }
    public static long AuxPropValueId { get; set; }
    public static decimal AuxPropValue { get; set; }
    public string DestBatchNo { get; set; }
    public string DestProduceDate { get; set; }
    public string DestExpiryDate { get; set; }
    public decimal Qty { get; set; }
    public string SrcBatchNo { get; set; }
    public string SrcProduceDate { get; set; }
    public string SrcExpiryDate { get; set; }
    public int Seq { get; set; }
    public string Material { get; set; }
    public string SrcBatchFile { get; set; }
    public string DestBatchFile { get; set; }
    public long WhAreaId { get; set; }
    public string WhArea { get; set; }
    public long WhLocId { get; set; }
    public string WhLoc { get; set; }
    public long UnitId { get; set; }
    public string Unit { get; set; }
    public long ContainerId { get; set; }
    public string Container { get; set; }
    public long OwnerId { get; set; }
    public string Owner { get; set; }
    public List<StkBatchAdjustBarcodeEntry> BarcodeEntries { get; set; }
    public long? EntryId { get; set; }
}
