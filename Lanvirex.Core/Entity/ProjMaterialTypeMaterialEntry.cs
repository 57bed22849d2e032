namespace Lanvirex.Core.Entity;

public class ProjMaterialTypeMaterialEntry
{
    public long Id { get; set; }
    public long EntryId { get; set; }
    public long MaterialId { get; set; }
    public long TypeDetailId { get; set; }
    public string TypeDetailName { get; set; }
    public string TypeDetailNumber { get; set; }
    public int Seq { get; set; }
}
