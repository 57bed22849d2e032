namespace Lanvirex.Core.Entity;

public class SysModelPdaBarUc
{
    public string ModelContent { get; set; }
    public string ModelKey { get; set; }
    public string OtherKey { get; set; }
    public long UserId { get; set; }
}
