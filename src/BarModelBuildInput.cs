namespace Lanvirex.Application;

public class BarModelBuildInput
{
    public string Barcodes { get; set; }
}
