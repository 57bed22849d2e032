/*
 * Maps one line of a line-side return: barcode, material, batch, quantity, unit and an optional
 * container and supplier. Only Barcode and Material have navigations; ContainerId, SupplierId and
 * UnitId are bare ids with no object loaded behind them.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>退线边单分录</summary>
[SugarTable(null, "退线边单分录")]
public class StkReturnLineSideEntry : EntryEntityBase
{
    public long BarcodeId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(BarcodeId))]
    public BdBarcode Barcode { get; set; }
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    /// <summary>
    /// Null unless Material was included in the query.
    /// </summary>
    public string MaterialNumber => Material?.Number;
    public string MaterialName => Material?.Name;
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BatchNo { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? ContainerId { get; set; }
    /// <summary>
    /// Quantity in the unit named by UnitId.
    /// </summary>
    public decimal Qty { get; set; }
    [SugarColumn(IsNullable = true)]
    public long? SupplierId { get; set; }
    public long UnitId { get; set; }
    [SugarColumn(Length = 500, IsNullable = true)]
    public string EntryMemo { get; set; }
}
