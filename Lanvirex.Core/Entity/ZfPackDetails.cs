/*
 * Carries no SqlSugar attributes; it groups a package's barcodes with its ids.
 */
namespace Lanvirex.Core.Entity;

public class ZfPackDetails
{
    public long Id { get; set; }
    public long PackageId { get; set; }
    public string Package { get; set; }
    public List<BarBarcode> Barcodes { get; set; }
    public long ZfPackageId { get; set; }
}
