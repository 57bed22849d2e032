/*
 * One line's per-day capacity use during scheduling; the entry list starts empty.
 */
namespace Lanvirex.Application;

/// <summary>排程计算中一条产线各日的产能占用</summary>
public class ApsLineDto
{
    public long LineId { get; set; }
    public List<ApsLineEntryDto> Entries { get; set; } = new();
}
