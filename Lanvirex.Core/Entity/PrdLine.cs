/*
 * Production line master data: capacity, shift length and switch-line quantity, plus
 * emergency-stop and start fields that record a user and a time.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>产线：产能、班次时长，可急停</summary>
[SugarTable(null, "产线")]
public class PrdLine : BdEntityBase
{
    /// <summary>产能（件/班）</summary>
    public decimal Capacity { get; set; }
    /// <summary>班次时长（小时）</summary>
    public decimal ShiftDuration { get; set; }
    /// <summary>切线数量：同一跟线单号的后一物料组可提前开始的数量差</summary>
    public decimal SwitchLineQty { get; set; }
    /// <summary>
    /// The stop flag, its time and its user are separate columns. Setting one of them does not
    /// change the others.
    /// </summary>
    public bool IsEmergencyStop { get; set; }
    public DateTime? EmergencyStopTime { get; set; }
    public long? EmergencyStopUserId { get; set; }
    public string EmergencyStopUserName { get; set; }
    public DateTime? StartTime { get; set; }
    public long? StartUserId { get; set; }
    public string StartUserName { get; set; }
}
