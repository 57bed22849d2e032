namespace Lanvirex.Core.Entity.Prd;

public class PrdOperStartWorkBarcode
{
    public long StartWorkId { get; set; }
}
