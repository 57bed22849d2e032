namespace Lanvirex.Application;

public class ApsGanttLineQueryInput
{
    public long MaterialId { get; set; }
    public string? Keyword { get; set; }
    public string? Number { get; set; }
    public string? Name { get; set; }
    public int Page { get; set; }
    public int PageSize { get; set; }
}
