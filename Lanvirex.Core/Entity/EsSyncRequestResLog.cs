namespace Lanvirex.Core.Entity;

public class EsSyncRequestResLog
{
    public long Id { get; set; }
    public long RelateTranId { get; set; }
    public DateTime EndTime { get; set; }
    public string Result { get; set; }
    public bool IsSuccess { get; set; }
}
