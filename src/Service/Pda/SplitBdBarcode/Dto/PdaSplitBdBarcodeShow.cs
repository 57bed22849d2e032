using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Service.Pda.SplitBdBarcode.Dto;

public class PdaSplitBdBarcodeShow
{
    public Dictionary<string, string> BarcodeCells { get; set; }
    public List<PdaColumn> TemplateCells { get; set; }
    public Dictionary<string, string> TemplateValues { get; set; }
    public bool IsSubmit { get; set; }
}
