/*
 * Picks one bill's entries on one line, optionally from OveridedDate on (inclusive), for
 * ApsService.ApsMiToApsMiEntry.
 */
namespace Lanvirex.Application;

/// <summary>由排程单生成各日的需求数量</summary>
public class ApsMiToApsMiEntryInput
{
    public long ApsMiId { get; set; }
    public long LineId { get; set; }
    public ApsMinutesCountType MinutesCountType { get; set; }
    /// <summary>只处理此日期之后的明细</summary>
    public DateTime? OveridedDate { get; set; }
    /// <summary>逐日顺延</summary>
    public bool IsProgressiveRun { get; set; }
}
