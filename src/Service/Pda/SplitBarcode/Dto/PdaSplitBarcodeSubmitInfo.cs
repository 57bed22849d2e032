/*
 * Carries a split-barcode submission: the print template strings, plus a list of decimal
 * quantities for the split.
 */
using System.Collections.Generic;

namespace Lanvirex.Application.Service.Pda.SplitBarcode.Dto;

public class PdaSplitBarcodeSubmitInfo
{
    /// <summary>
    /// 拆分明细
    /// </summary>
    public List<string> PrintTemplates { get; set; }

    /// <summary>
    /// 拆分的数量
    /// </summary>
    public List<decimal> SplitQtys { get; set; }
}
