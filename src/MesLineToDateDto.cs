/*
 * Plain data holders with no logic: one pairs an ApsMiEntry with an IsQualify flag, another pairs
 * a list of entries with that flag, one bundles a line, an order, settings, work times and ApsMi
 * records for a scheduling call, and ApsMiOrderDto carries one order's ids, quantities, delivery
 * time and hours.
 */
using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

public class ApsLineToDateDto
{
    public bool IsQualify { get; set; }
    public ApsMiEntry ApsMiEntry { get; set; }
}

/// <summary>
/// MES 到期日上线
/// </summary>
public class ApsLineToDateOrderSchduleInput
{
    public ApsLineDto CalcLineDto { get; set; }
    public ApsMiOrderDto Order { get; set; }
    public ApsMaterialLine ApsMaterialLine { get; set; }

    public ApsMi SaveApiMi { get; set; }
    public ApsSetting ApsSetting { get; set; }
    /// <summary>
    /// WorkTimes is held as given, and nothing here sorts it, removes duplicates or checks its
    /// range.
    /// </summary>
    public List<DateTime> WorkTimes { get; set; }
    public bool IsDesc { get; set; }
    public bool IsTemp { get; set; }
    public DateTime? StartDate { get; set; }
    public List<ApsMi> SaveApsMis { get; set; }
}

/// <summary>
/// MES 查询日期上产
/// </summary>
public class ApsLineToDateSummaryDto
{
    public bool IsQualify { get; set; }
    public List<ApsMiEntry> ApsMiEntries { get; set; }
}

public class ApsMiOrderDto
{
    public long MiId { get; set; }
    public string MiBillNo { get; set; }
    public long MaterialId { get; set; }
    public decimal Qty { get; set; }
    public decimal MoQty { get; set; }
    public decimal CalcQty { get; set; }
    public DateTime DeliveryTime { get; set; }
    public decimal JobSwitchTime { get; set; }
    public decimal WorkingHours { get; set; }
    public bool IsTryScheduling { get; set; }
    public string? FollowLineBillNo { get; set; }
    /// <summary>
    /// 物料组优先优先级配置
    /// </summary>
    public BdMaterialGroupPriority? MaterialGroupPriority { get; set; }
}
