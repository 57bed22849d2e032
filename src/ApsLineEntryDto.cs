/*
 * A line's capacity for one day, as GetLineEntryDto fills it: shift minutes available against the
 * minutes and quantity already used.
 */
namespace Lanvirex.Application;

/// <summary>产线某日的班次分钟数与已占用</summary>
public class ApsLineEntryDto
{
    public DateTime CurDate { get; set; }
    /// <summary>班次总分钟</summary>
    public decimal ShiftDurationMinute { get; set; }
    /// <summary>已占用分钟（含作业切换）</summary>
    public decimal UseShiftDurationMinute { get; set; }
    /// <summary>已排数量</summary>
    public decimal UseCapacity { get; set; }
    /// <summary>已占用小时</summary>
    public decimal UseShiftDuration { get; set; }
}
