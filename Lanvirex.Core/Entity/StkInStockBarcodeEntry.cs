namespace Lanvirex.Core.Entity;

public class StkInStockBarcodeEntry
{
}
