/*
 * Production order ids to schedule or unschedule; the list starts empty.
 */
namespace Lanvirex.Application;

/// <summary>要排程（或取消排程）的制令单</summary>
public class ApsIndexOrderScheduleInput
{
    public List<long> MiIds { get; set; } = new();
}
