using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Proxy.Dto;

public class PdaBuildBarcodeSchema
{
    public virtual string Title { get; set; }
    public virtual List<PdaColumn> SourceCells { get; set; }
    public virtual List<PdaColumn> BuildCells { get; set; }
    public virtual List<PdaColumn> BarcodeCells { get; set; }
    public string TemplateCell { get; set; }
    public string PrintNameCell { get; set; }
}
