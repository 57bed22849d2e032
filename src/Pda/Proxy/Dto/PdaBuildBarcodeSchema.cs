/*
 * Describes a barcode-building screen. It holds three lists of columns and two drop-down columns,
 * one for the print template and one for the computer printer.
 */
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

namespace Lanvirex.Application.Pda.Proxy.Dto;

/// <summary>
/// 生成条码模型的结构: 源单列, 生成列, 条码列, 模板和打印机选择
/// </summary>
public class PdaBuildBarcodeSchema : IPdaSchema
{
    public virtual string Title { get; set; }
    /// <summary>
    /// The lists are get-only and start empty, so callers add to them and never see null.
    /// </summary>
    public virtual List<PdaColumn> SourceCells { get; } = new();
    public virtual List<PdaColumn> BuildCells { get; } = new();
    public virtual List<PdaColumn> BarcodeCells { get; } = new();

    /// <summary>打印模板(下拉)</summary>
    public PdaColumn TemplateCell { get; set; } = new() { Fieldname = "templateId", Type = "select", IsShow = true, FieldDataKey = "templateId" };

    /// <summary>电脑打印机(下拉)</summary>
    public PdaColumn PrintNameCell { get; set; } = new() { Fieldname = "pcPrintName", Type = "select", IsShow = true, FieldDataKey = "pcPrintName" };
}
