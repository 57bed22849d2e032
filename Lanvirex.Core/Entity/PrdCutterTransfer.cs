namespace Lanvirex.Core.Entity;

public class PrdCutterTransfer
{
    public DateTime Date { get; set; }
    public long EmployeeId { get; set; }
    public List<PrdCutterTransferEntry> Entries { get; set; }
}
