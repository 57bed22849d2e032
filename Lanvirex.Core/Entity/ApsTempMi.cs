namespace Lanvirex.Core.Entity;

public class ApsTempMi
{
    public long Id { get; set; }
    public List<ApsTempMiEntry> Entries { get; set; }
    public long MiId { get; set; }
    public List<object> Mi { get; set; }
}
