/*
 * Print request for a stock-count barcode: PdaPrintInfo plus a barcode id, a template id and Fqty.
 */
using Lanvirex.Application.Service.Pda.SplitBarcode.Dto;

namespace Lanvirex.Application.Pda.PdaStkStockCount;

/// <summary>
/// 盘点单打印条码信息
/// </summary>
public class PdaStkStockCountPrintInfo : PdaPrintInfo
{
    public string BarcodeId { get; set; }
    public string TemplateId { get; set; }

    public decimal Fqty { get; set; }
}
