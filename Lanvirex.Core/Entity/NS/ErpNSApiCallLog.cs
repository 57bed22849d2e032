namespace Lanvirex.Core.Entity.NS;

public class ErpNSApiCallLog
{
    public long Id { get; set; }
    public int RelateTranId { get; set; }
    public DateTime BeginTime { get; set; }
    public DateTime EndTime { get; set; }
    public long UseTime { get; set; }
    public string ActionName { get; set; }
    public string Content { get; set; }
    public string Result { get; set; }
    public long ScriptId { get; set; }
    public string DeployId { get; set; }
}
