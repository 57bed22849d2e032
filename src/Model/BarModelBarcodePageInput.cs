namespace Lanvirex.Application.Model;

public class BarModelBarcodePageInput
{
}
