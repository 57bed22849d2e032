namespace Lanvirex.Application;

public class ApsGanttAddLineQueryInput
{
    public long ApsMiEntryId { get; set; }
}
