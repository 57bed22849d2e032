namespace Lanvirex.Core.Entity;

public class SysModelBarHistory
{
    public string ModelKey { get; set; }
    public string ModelName { get; set; }
    public string ModelContent { get; set; }
}
