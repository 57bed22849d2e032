/*
 * Ties a supplier and material pair to a drawing address and a sample address, each up to 512
 * characters. Both ids are optional, and each can be navigated to its record.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 样品位置：某供应商某物料的样品与图纸
/// </summary>
[SugarTable("Proj_SampleLocation", "样品位置")]
public class ProjSampleLocation : EsBdEntityBase
{
    [SugarColumn(ColumnDescription = "物料Id", IsNullable = true)]
    public long? MaterialId { get; set; }

    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }

    [SugarColumn(ColumnDescription = "供应商Id", IsNullable = true)]
    public long? SupplierId { get; set; }

    /// <summary>
    /// Loaded by navigation from SupplierId, so there is nothing to load when it is null.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(SupplierId))]
    public BdSupplier Supplier { get; set; }

    [SugarColumn(ColumnDescription = "图纸地址", Length = 512, IsNullable = true)]
    public string DrawingUrl { get; set; }

    [SugarColumn(ColumnDescription = "样品地址", Length = 512, IsNullable = true)]
    public string SampleUrl { get; set; }
}
