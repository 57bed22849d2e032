namespace Lanvirex.Application.Erp.Barcode;

public class CheckBarcodeOverQtyInfo
{
}
