/*
 * Holds a scanned barcode record together with a PdaScanDetail of values computed for the bill,
 * keyed by the barcode's Id as text.
 */
using Newtonsoft.Json;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 单据中已扫描的条码: 条码档案和按单据计算后的值(仓库, 数量, ...)
/// </summary>
public class PdaBarcode
{
    public PdaBarcode()
    {
    }

    /// <summary>
    /// Json.NET uses this constructor when reading; a null barcode gives an empty DetailId and a
    /// detail with only DetailId and ScanQty set.
    /// </summary>
    [JsonConstructor]
    public PdaBarcode(BarBarcode barcode, decimal qty)
    {
        Barcode = barcode;
        DetailId = barcode?.Id.ToString() ?? "";
        CalcBarcode = new PdaScanDetail { DetailId = DetailId, ScanQty = qty };
        if (barcode != null)
        {
            // Id is skipped so the detail keeps its DetailId; ScanQty is set again afterward
            // because CopyTo may overwrite it with a same-named barcode field.
            PdaFields.CopyTo(barcode, CalcBarcode, "Id");
            CalcBarcode.ScanQty = qty;
        }
    }

    /// <summary>条码行主键(条码内码)</summary>
    public string DetailId { get; set; }

    /// <summary>条码档案</summary>
    public BarBarcode Barcode { get; set; }

    /// <summary>计算后的条码值</summary>
    public PdaScanDetail CalcBarcode { get; set; } = new();
}
