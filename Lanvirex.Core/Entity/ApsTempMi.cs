/*
 * Draft counterpart of ApsMi that keeps only the order, material, status and quantity fields.
 * Entries loads ApsTempMiEntry rows whose ApsMiId matches this row's primary key, not ApsMiEntry
 * rows.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>预排程制令单</summary>
[SugarTable(null, "预排程制令单")]
public class ApsTempMi : EntityTenant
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
    [Navigate(NavigateType.OneToMany, nameof(ApsTempMiEntry.ApsMiId))]
    public List<ApsTempMiEntry> Entries { get; set; }
}
