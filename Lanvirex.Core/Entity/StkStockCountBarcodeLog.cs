/*
 * Records one barcode scanned during a stock count: which count and count line it belongs to, the
 * barcode id and text, material, batch, area, location, quantity, work group and who counted it
 * and when. It derives from EntityTenant rather than EntryEntityBase and reaches its count only
 * through the plain StockCountId and StockCountEntryId columns, with no navigation back.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>盘点条码记录</summary>
[SugarTable(null, "盘点条码记录")]
public class StkStockCountBarcodeLog : EntityTenant
{
    public long StockCountId { get; set; }
    public long StockCountEntryId { get; set; }
    public long BarcodeId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(BarcodeId))]
    public BdBarcode BarcodeInfo { get; set; }
    /// <summary>
    /// The scanned text is stored here beside BarcodeId, so it can be read without loading the
    /// BarcodeInfo navigation.
    /// </summary>
    [SugarColumn(Length = 200, IsNullable = true)]
    public string Barcode { get; set; }
    public long MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public string MaterialNumber => Material?.Number;
    public string MaterialName => Material?.Name;
    [SugarColumn(Length = 100, IsNullable = true)]
    public string BatchNo { get; set; }
    /// <summary>
    /// Area and location are non-nullable, so a log row without them stores 0.
    /// </summary>
    public long WhAreaId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WhAreaId))]
    public BdWhArea WhArea { get; set; }
    public string WhAreaNumber => WhArea?.Number;
    public string WhAreaName => WhArea?.Name;
    public long WhLocId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WhLocId))]
    public BdWhLoc WhLoc { get; set; }
    public string WhLocNumber => WhLoc?.Number;
    public string WhLocName => WhLoc?.Name;
    /// <summary>
    /// Quantity counted by this one scan.
    /// </summary>
    public decimal Qty { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string WorkGroup { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string CountUserName { get; set; }
    /// <summary>
    /// Nullable, so a row may carry no count time.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public DateTime? CountTime { get; set; }
}
