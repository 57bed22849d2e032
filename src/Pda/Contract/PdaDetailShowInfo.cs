/*
 * Display row for one bill detail: titles, scanned and required quantities, whether it is a new
 * row, the keys of its barcode rows, and extra fields.
 */
namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 明细行显示
/// </summary>
public class PdaDetailShowInfo
{
    public string DetailId { get; set; }
    public string Title { get; set; }
    public string SubTitle { get; set; }
    public decimal ScanQty { get; set; }
    public decimal Qty { get; set; }
    public bool IsNew { get; set; }

    /// <summary>包含的条码行主键</summary>
    public List<string> IncludeBarcodes { get; set; } = new();

    public Dictionary<string, object> Properties { get; set; } = new();
}
