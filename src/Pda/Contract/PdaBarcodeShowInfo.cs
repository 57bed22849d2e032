/*
 * Display row for one scanned barcode: fixed text fields plus a Properties dictionary reached
 * through the string indexer.
 */
namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 已扫描条码的显示
/// </summary>
public class PdaBarcodeShowInfo
{
    public Dictionary<string, object> Properties { get; set; }

    /// <summary>按列名读写显示的字段(Properties)</summary>
    public object this[string key]
    {
        // A missing key, or no dictionary at all, reads as null rather than throwing; keys here
        // are case-sensitive, unlike in the detail and head base classes.
        get => Properties != null && Properties.TryGetValue(key, out var value) ? value : null;
        // The dictionary is created on the first write.
        set => (Properties ??= new Dictionary<string, object>())[key] = value;
    }
    public string DetailId { get; set; }
    public string BarcodeId { get; set; }
    public string Title { get; set; }
    public string SubTitle { get; set; }
    public string Value { get; set; }
    public string StockKey { get; set; }
    public string StockValue { get; set; }
    public string ScanQty { get; set; }
    public string Qty { get; set; }
}
