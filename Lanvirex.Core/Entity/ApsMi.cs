/*
 * Scheduling header for one production order, holding the order's decimal MiQty beside an integer
 * ScheduleQty, its status, pause flag and release quantity, plus copied order fields for
 * reporting. Mi and Material are one-to-one navigations resolved from MiId and MaterialId.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>排程制令单：一张生产制令单的排程头</summary>
[SugarTable(null, "排程制令单")]
public class ApsMi : EntityTenant
{
    public long MiId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MiId))]
    public PrdMi Mi { get; set; }
    public string MiBillNo { get; set; }
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public ApsMiStatus Status { get; set; }
    public decimal MiQty { get; set; }
    public int ScheduleQty { get; set; }
    // 以下为制令单信息的副本，供排程明细报表查询
    public string EsBillNo { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public string MaterialSpec { get; set; }
    public string BatchNo { get; set; }
    public DateTime? DeliveryTime { get; set; }
    public DateTime? ProduceTime { get; set; }
    public ApsInventoryRiskStatus ApsInventoryRiskStatus { get; set; }
    public ApsDeliveryStatus ApsDeliveryStatus { get; set; }
    /// <summary>暂停排程</summary>
    public bool IsPause { get; set; }
    /// <summary>作业切换记录里的单据标识</summary>
    public string ApsMiOrgId { get; set; }
    public int TotalWorkingMinutes { get; set; }
    public decimal ReleaseQty { get; set; }
    /// <summary>
    /// Entries loads every ApsMiEntry whose ApsMiId equals this header's primary key, giving the
    /// order's per-line, per-date allocations.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(ApsMiEntry.ApsMiId))]
    public List<ApsMiEntry> Entries { get; set; }
}
