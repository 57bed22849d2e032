/*
 * Field names of the barcode columns, kept as constants so column definitions and the code that
 * reads barcode rows use the same strings. Stock and location come in two parallel sets, plain and
 * Dc-prefixed, each with Id, Number and Name, so one row can carry two stocks.
 */
namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

/// <summary>
/// 条码列的字段名
/// </summary>
public static class BarcodeKeys
{
    public const string Id = "id";
    public const string Barcode = "barcode";
    public const string MaterialNumber = "materialNumber";
    public const string MaterialName = "materialName";
    public const string ScanQty = "scanQty";
    public const string Qty = "qty";
    public const string StockId = "stockId";
    public const string StockNumber = "stockNumber";
    public const string StockName = "stockName";
    public const string StockLocId = "stockLocId";
    public const string StockLocNumber = "stockLocNumber";
    public const string StockLocName = "stockLocName";
    public const string DcStockId = "dcStockId";
    public const string DcStockNumber = "dcStockNumber";
    public const string DcStockName = "dcStockName";
    public const string DcStockLocId = "dcStockLocId";
    public const string DcStockLocNumber = "dcStockLocNumber";
    public const string DcStockLocName = "dcStockLocName";
}
