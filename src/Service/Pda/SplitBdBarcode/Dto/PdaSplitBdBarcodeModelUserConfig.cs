namespace Lanvirex.Application.Service.Pda.SplitBdBarcode.Dto;

public class PdaSplitBdBarcodeModelUserConfig
{
    public string TemplateInfos { get; set; }
}
