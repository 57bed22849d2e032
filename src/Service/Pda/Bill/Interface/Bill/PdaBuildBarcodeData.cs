/*
 * Per-transaction state of a barcode building screen. It holds the code rules, the templates, the
 * source rows and their page, the fields to build from, the generated barcodes and their page, the
 * copy count and the print target. Every collection starts initialised, both pages start at page 1
 * and BuildCount starts at 1.
 */
using Lanvirex.Application.Pda.Barcode;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

/// <summary>
/// 生成条码(BarBarcode)模型的单据数据: 编码规则, 模板, 源单(分页), 生成用条码, 已生成条码(分页), 份数, 打印机
/// </summary>
public class PdaBuildBarcodeData : IPdaData
{
    public long TranId { get; set; }
    public string ModelKey { get; set; }
    public long UserId { get; set; }
    /// <summary>
    /// DataShow starts as a new PdaBuildBarcodeShow.
    /// </summary>
    public PdaShow DataShow { get; set; } = new PdaBuildBarcodeShow();

    public List<BarBarcodeCodeRule> BarcodeRules { get; set; } = new();
    public Dictionary<string, Dictionary<string, string>> CodeRuleLookups { get; set; } = new();
    public List<SysReportTemplateOutput> Templates { get; set; } = new();
    public long TemplateId { get; set; }
    public Dictionary<string, string> SourceCells { get; set; } = new();
    public BarBarcode BuildCells { get; set; } = new();
    public List<Dictionary<string, object>> Sources { get; set; } = new();
    public PdaApiPagination SourcePage { get; set; } = new() { Page = 1 };
    public List<BarBarcode> Barcodes { get; set; } = new();
    public int BuildCount { get; set; } = 1;
    public PdaApiPagination BarcodePage { get; set; } = new() { Page = 1 };
    public string PcPrintName { get; set; }
    public BarBarcode ShowBarcode { get; set; }
    public string SearchBarcodeValue { get; set; } = "";

    /// <summary>
    /// Always reports empty, whatever the fields hold.
    /// </summary>
    public bool IsEmptyData() => true;
}
