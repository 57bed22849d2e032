/*
 * Pairs one container with the barcode entities found for it.
 */
using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

public class BdContainerForBarcodeOutput
{
    public BdContainer Container { get; set; }
    public List<BdBarcode> Barcodes { get; set; } = new List<BdBarcode>();


}
