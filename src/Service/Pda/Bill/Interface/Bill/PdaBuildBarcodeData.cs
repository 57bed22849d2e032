using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class PdaBuildBarcodeData
{
    public string BarcodeRules { get; set; }
    public string CodeRuleLookups { get; set; }
    public int Templates { get; set; }
    public long TemplateId { get; set; }
    public IEnumerable<object> SourceCells { get; set; }
    public BarBarcode BuildCells { get; set; }
    public IEnumerable<object> Sources { get; set; }
    public PdaApiPagination SourcePage { get; set; }
    public IEnumerable<object> Barcodes { get; set; }
    public int BuildCount { get; set; }
    public PdaApiPagination BarcodePage { get; set; }
    public string PcPrintName { get; set; }
    public BarBarcode ShowBarcode { get; set; }
    public string SearchBarcodeValue { get; set; }
}
