using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class BarPackageLog : EntityBase
{
    public static string PackageBarcode { get; set; }
    public static string Barcode { get; set; }
    public static string LogType { get; set; }
    public static string MaterialEntityNumber { get; set; }
    public static string MaterialEntityName { get; set; }
    public static string BarcodeEntityBatchNo { get; set; }
    public static string CreateUserName { get; set; }
    public static DateTime? CreateTime { get; set; }
    public static long OpTranId { get; set; }
    public static decimal BarcodeEntityQty { get; set; }
    public long PackageId { get; set; }
    public string ParentPackage { get; set; }
    public long ParentPackageId { get; set; }
    public long BarcodeId { get; set; }
}
