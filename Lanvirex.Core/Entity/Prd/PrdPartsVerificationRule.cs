/*
 * Named rule for one product. Its entries list the part materials and quantities that a parts
 * check compares against, and check records point to it by RuleId.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity.Prd;

/// <summary>配件核对规则：一个产品要核对的配件</summary>
[SugarTable(null, "配件核对规则")]
public class PrdPartsVerificationRule : BillEntityBase
{
    public string Name { get; set; }
    public long ProductId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ProductId))]
    public BdMaterial Product { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(PrdPartsVerificationRuleEntry.Id))]
    public List<PrdPartsVerificationRuleEntry> Entries { get; set; }
}
