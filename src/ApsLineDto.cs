namespace Lanvirex.Application;

public class ApsLineDto
{
    public long LineId { get; set; }
    public List<object> Entries { get; set; }
}
