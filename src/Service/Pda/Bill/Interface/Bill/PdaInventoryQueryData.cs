namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class PdaInventoryQueryData
{
    public string SourceCells { get; set; }
    public int SourcePage { get; set; }
    public List<Dictionary<string, object>> Sources { get; set; }
    public long UserId { get; set; }
    public long TranId { get; set; }
}
