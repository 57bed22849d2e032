/*
 * One part in a check rule: a material, resolved through MaterialId, and the quantity expected for
 * it.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity.Prd;

/// <summary>配件核对规则的配件</summary>
[SugarTable(null, "配件核对规则明细")]
public class PrdPartsVerificationRuleEntry : EntryEntityBase
{
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public decimal Qty { get; set; }
}
