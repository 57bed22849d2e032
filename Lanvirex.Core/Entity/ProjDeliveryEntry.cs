/*
 * Links one delivery line to one barcode with its quantity. A nullable per-line confirmed flag
 * leaves a third, unset state besides true and false.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 送货单明细: 一行一个条码
/// </summary>
[SugarTable("Proj_DeliveryEntry", "送货单明细")]
public class ProjDeliveryEntry : EntryEntityBase
{
    [SugarColumn(ColumnDescription = "条码Id")]
    public long BarcodeId { get; set; }

    [Navigate(NavigateType.OneToOne, nameof(BarcodeId))]
    public BarBarcode Barcode { get; set; }

    [SugarColumn(ColumnDescription = "数量")]
    public decimal Qty { get; set; }

    [SugarColumn(ColumnDescription = "是否已复核", IsNullable = true)]
    public bool? IsCompleteConfirm { get; set; }
}
