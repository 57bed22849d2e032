/*
 * Maps one customer row under a material; the rows share the material's key in Id and each carries
 * its own EntryId from EntryEntityBase.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 物料的客户分录（Id 为所属物料）
/// </summary>
[SugarTable("Bd_MaterialEntry", "物料客户分录")]
public class BdMaterialEntry : EntryEntityBase
{
    [SugarColumn(ColumnDescription = "客户Id")]
    public long CustomerId { get; set; }

    [SugarColumn(ColumnDescription = "客户")]
    [Navigate(NavigateType.OneToOne, nameof(CustomerId))]
    public BdCustomer Customer { get; set; }
}
