/*
 * Result of one kit calculation for a PrdMi. It holds the product, the planned quantity, whether
 * the order is complete and the maximum producible quantity, with one entry per material.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>制令单齐套：按优先级扣减库存与在途后算出的缺料情况</summary>
[SugarTable(null, "制令单齐套")]
public class PrdMaterialKit : EntityTenant
{
    public long MiId { get; set; }
    /// <summary>
    /// The bill number is copied as text next to MiId. There is no navigation to PrdMi.
    /// </summary>
    public string MiBillNo { get; set; }
    public DateTime CalculationTime { get; set; }
    /// <summary>齐套计算的优先级（1 最先）</summary>
    public int Priority { get; set; }
    public long ProductMaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ProductMaterialId))]
    public BdMaterial ProductMaterial { get; set; }
    public decimal PlanQty { get; set; }
    public bool IsComplete { get; set; }
    public decimal MaxProducibleQty { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(PrdMaterialKitEntry.Id))]
    public List<PrdMaterialKitEntry> Entries { get; set; }
}
