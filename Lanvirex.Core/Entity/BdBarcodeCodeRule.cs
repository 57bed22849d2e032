namespace Lanvirex.Core.Entity;

public class BdBarcodeCodeRule
{
}
