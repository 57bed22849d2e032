namespace Lanvirex.Core.Entity;

public class PrdOperOutSrc
{
    public long Id { get; set; }
    public long OperId { get; set; }
    public long SupplierId { get; set; }
    public List<object> Entries { get; set; }
    public string BillNo { get; set; }
    public string EsBillNo { get; set; }
    public bool IsCancel { get; set; }
}
