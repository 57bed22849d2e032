/*
 * One dispatched quantity sent out for processing. It links its PrdMi and dispatch by both id and
 * bill number, links its operation entry by id, and counts the quantities that came back.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>工序委外单明细</summary>
[SugarTable(null, "工序委外单明细")]
public class PrdOperOutSrcEntry : EntryEntityBase
{
    public string MiBillNo { get; set; }
    public long MiId { get; set; }
    public long MiEntryId { get; set; }
    public string DispatchBillNo { get; set; }
    public long DispatchId { get; set; }
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public string Specification { get; set; }
    public int OperNo { get; set; }
    public decimal Qty { get; set; }
    public decimal DispatchQty { get; set; }
    /// <summary>已回收数量</summary>
    public decimal RecQty { get; set; }
    /// <summary>已回收合格数量</summary>
    public decimal RecQualifiedQty { get; set; }
    public long UnitId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(UnitId))]
    public BdUnit Unit { get; set; }
    /// <summary>
    /// Weight, total weight, real total weight and price are stored as given. This class computes
    /// none of them from Qty.
    /// </summary>
    public decimal Weight { get; set; }
    public decimal TotalWeight { get; set; }
    public decimal TotalRealWeight { get; set; }
    public decimal Price { get; set; }
}
