namespace Lanvirex.Core.Entity;

public class PrdOperOutSrcRec
{
    public long Id { get; set; }
    public long OperId { get; set; }
    public long SupplierId { get; set; }
    public List<object> Entries { get; set; }
}
