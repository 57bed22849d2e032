/*
 * Header of one parts check: the product, the rule applied and an optional product barcode, with
 * the scanned part barcodes as its entries.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity.Prd;

/// <summary>按线配件核对记录：一个产品条码按规则核对过的配件条码</summary>
[SugarTable(null, "配件核对记录")]
public class PrdPartsVerificationRecord : BillEntityBase
{
    public long ProductId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(ProductId))]
    public BdMaterial Product { get; set; }
    /// <summary>
    /// These two are not columns. They return null when Product was not included in the query, even
    /// though ProductId is set.
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public string MaterialNumber => Product?.Number;
    [SugarColumn(IsIgnore = true)]
    public string MaterialName => Product?.Name;
    public long RuleId { get; set; }
    /// <summary>
    /// Nullable, so a record can exist without a product barcode.
    /// </summary>
    public long? BarcodeId { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(PrdPartsVerificationBarcodeRecord.Id))]
    public List<PrdPartsVerificationBarcodeRecord> Entries { get; set; }
}
