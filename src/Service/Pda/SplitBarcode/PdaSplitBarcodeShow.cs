/*
 * Display model for the split-barcode screen; it extends PdaShow with template columns, barcode
 * and template value maps, and a submit flag.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using System.Collections.Generic;

namespace Lanvirex.Application.Service.Pda.SplitBarcode;

/// <summary>
/// 拆箱条码显示
/// </summary>
public class PdaSplitBarcodeShow : PdaShow
{
    /// <summary>
    /// Unlike the two maps, this list has no initializer, so it stays null until assigned.
    /// </summary>
    public List<PdaColumn> TemplateCells { get; set; }
    public Dictionary<string, string> BarcodeCells = new Dictionary<string, string>();
    public Dictionary<string, string> TemplateValues = new Dictionary<string, string>();

    /// <summary>
    /// 是否提交
    /// </summary>
    public bool IsSubmit { get; set; }
}
