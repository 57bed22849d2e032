/*
 * Show payload for unpacking a package: its package number, the barcode rows, and bill cells
 * copied from the data.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Package.Data;

namespace Lanvirex.Application.Pda.UnAlnedorPackage;

public class PdaUnAlnedorPackageShow : PdaShow
{
    public string PackageNo { get; set; }

    public List<PdaPackageData.PdaPackageDataBarcodeInfo> Barcodes { get; set; } = new();

    public Dictionary<string, string> BillCells { get; } = new();
}
