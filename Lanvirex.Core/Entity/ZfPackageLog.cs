/*
 * Links a package id and code to its barcodes, which are held in one string.
 */
namespace Lanvirex.Core.Entity;

public class ZfPackageLog
{
    public long PackageId { get; set; }
    public string PackageBarcode { get; set; }
    public string Barcodes { get; set; }
}
