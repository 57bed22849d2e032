/*
 * Paged query input naming the schedule entry that needs another production line.
 */
namespace Lanvirex.Application;

/// <summary>甘特图-为某排程明细新增产线的查询</summary>
public class ApsGanttAddLineQueryInput : BasePageInput
{
    public long ApsMiEntryId { get; set; }
}
