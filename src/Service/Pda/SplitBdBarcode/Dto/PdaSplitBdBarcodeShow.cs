/*
 * Display data for splitting a barcode. Every collection starts empty rather than null, so callers
 * can add entries at once, and IsSubmit starts false.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Service.Pda.SplitBdBarcode.Dto;

/// <summary>
/// 拆分条码的显示数据: 原条码, 模板列和值, 是否已提交
/// </summary>
public class PdaSplitBdBarcodeShow : PdaShow
{
    public Dictionary<string, string> BarcodeCells { get; set; } = new();
    public List<PdaColumn> TemplateCells { get; set; } = new();
    public Dictionary<string, string> TemplateValues { get; set; } = new();
    public bool IsSubmit { get; set; }
}
