using Admin.NET.Core;

namespace Lanvirex.Core.Entity;

public class BarBarcodeLog : EntityBase
{
    public string TargetBillId { get; set; }
    public string TargetBillEntryId { get; set; }
    public long BarcodeId { get; set; }
    public long Id { get; set; }
    public DateTime CreateTime { get; set; }
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
    public long TenantId { get; set; }
    public string OpType { get; set; }
    public string SourceStockId { get; set; }
    public string TargetStockId { get; set; }
    public string SourceStockNumber { get; set; }
    public string TargetStockNumber { get; set; }
    public string SourceStockName { get; set; }
    public string TargetStockName { get; set; }
    public string SourceStockLocId { get; set; }
    public string TargetStockLocId { get; set; }
    public string SourceStockLocNumber { get; set; }
    public string TargetStockLocNumber { get; set; }
    public string SourceStockLocName { get; set; }
    public string TargetStockLocName { get; set; }
    public int OriginQty { get; set; }
    public decimal OpQty { get; set; }
    public bool IsInStockOrigin { get; set; }
    public bool IsInStock { get; set; }
    public bool IsOnceInStockOrigin { get; set; }
    public bool IsOnceInStock { get; set; }
    public string Barcode { get; set; }
    public string TargetBillNo { get; set; }
    public static string BarcodeEntityMaterialNumber { get; set; }
    public static string BarcodeEntityMaterialName { get; set; }
    public static string BatchNo { get; set; }
    public static int OpTranId { get; set; }
    public static string TargetBillKey { get; set; }
    public static string TargetBillEntrySeq { get; set; }
    public static DateTime? ProduceDate { get; set; }
    public static DateTime? ExpiryDate { get; set; }
    public static string OpFuncKey { get; set; }
    public static string BarcodeEntityOrgNumber { get; set; }
}
