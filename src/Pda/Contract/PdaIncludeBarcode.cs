namespace Lanvirex.Application.Pda.Contract;

public class PdaIncludeBarcode
{
    public string PdaBarcode { get; set; }
}
