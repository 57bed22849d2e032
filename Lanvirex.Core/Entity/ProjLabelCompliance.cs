/*
 * Binds a customer and material pair to a print template and two code rules, one for package
 * barcodes and one for item barcodes, each navigable to its rule record. The two output properties
 * are typed as object and are not mapped to columns.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 标签合规中心: 物料 + 客户 对应的打印模板与条码规则
/// </summary>
[SugarTable("Proj_LabelCompliance", "标签合规中心")]
public class ProjLabelCompliance : BillEntityBase
{
    [SugarColumn(ColumnDescription = "客户Id", IsNullable = true)]
    public long? CustomerId { get; set; }

    [SugarColumn(ColumnDescription = "物料Id", IsNullable = true)]
    public long? MaterialId { get; set; }

    [SugarColumn(ColumnDescription = "打印模板Id", IsNullable = true)]
    public long? TemplateId { get; set; }

    [SugarColumn(ColumnDescription = "包装条码规则Id", IsNullable = true)]
    public long? PackageBarcodeRuleId { get; set; }

    /// <summary>
    /// Loaded by navigation from PackageBarcodeRuleId, so there is nothing to load when that id is
    /// null.
    /// </summary>
    [Navigate(NavigateType.OneToOne, nameof(PackageBarcodeRuleId))]
    public SysCodeRule PackageBarcodeRule { get; set; }

    [SugarColumn(ColumnDescription = "条码规则Id", IsNullable = true)]
    public long? BarcodeRuleId { get; set; }

    [Navigate(NavigateType.OneToOne, nameof(BarcodeRuleId))]
    public SysCodeRule BarcodeRule { get; set; }

    [SugarColumn(IsIgnore = true)]
    public object PackageBarcodeRuleOutput { get; set; }

    [SugarColumn(IsIgnore = true)]
    public object BarcodeRuleOutput { get; set; }
}
