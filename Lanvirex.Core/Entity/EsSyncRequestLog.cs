namespace Lanvirex.Core.Entity;

public class EsSyncRequestLog
{
    public long Id { get; set; }
    public long RelateTranId { get; set; }
    public DateTime BeginTime { get; set; }
    public string Param { get; set; }
    public string ServiceName { get; set; }
    public string MethodName { get; set; }
}
