/*
 * Pairs one package entity with its barcode entities; the barcode list starts empty rather than
 * null.
 */
using System.Collections.Generic;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application
{
    public class BarPackageForBarcodeOutput
    {
        public BarPackage Package { get; set; }

        public List<BdBarcode> Barcodes { get; set; } = new List<BdBarcode>();
    }
}
