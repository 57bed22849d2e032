/*
 * A plain class with no table attributes. It carries a serial number, quantity and sequence with
 * the entry's material and unit fields, where EntryMaterialId is a string and EntryUnitId is a
 * number.
 */
namespace Lanvirex.Core.Entity;

public class ProjProductArchiveEntry
{
    public long Id { get; set; }
    public string SerialNumber { get; set; }
    public decimal Qty { get; set; }
    public long EntryId { get; set; }
    public string EntryMaterialId { get; set; }
    public string EntryMaterialNumber { get; set; }
    public string EntryMaterialName { get; set; }
    public long EntryUnitId { get; set; }
    public string EntryUnitNumber { get; set; }
    public string EntryUnitName { get; set; }
    public int Seq { get; set; }
}
