using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class BarPackage
{
    public DateTime CreateTime { get; set; }
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
    public string Status { get; set; }
    public int ParentPackageId { get; set; }
    public string ParentPackageIds { get; set; }
    public long BuildTranId { get; set; }
    public string FMapNumber { get; set; }
    public string FMapName { get; set; }
    public string MaterialId { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public decimal Qty { get; set; }
    public string PackageBarcode { get; set; }
    public bool IsDelete { get; set; }
    public string PackageBarcode1 { get; set; }
    public string PackageBarcode2 { get; set; }
    public string PackageBarcode3 { get; set; }
    public string PackageBarcode4 { get; set; }
    public string PackageVerifyBarcode { get; set; }
    public DateTime? UpdateTime { get; set; }
    public long UpdateUserId { get; set; }
    public string UpdateUserName { get; set; }
    public long Id { get; set; }
    public string FInterId { get; set; }
    public string FBillNo { get; set; }
    public string FDate { get; set; }
    public string FCustId { get; set; }
    public string FCustNumber { get; set; }
    public string FCustName { get; set; }
    public string FCustShortName { get; set; }
    public string Memo { get; set; }
    public int PackageBarQty { get; set; }
    public string PackageType { get; set; }
    public string GalvorioPackageNo { get; set; }
    public SyncAlnedorType IsSendAsn { get; set; }
    public string? SerialNumber { get; set; }
    public decimal? NetWeight { get; set; }
    public decimal? GrossWeight { get; set; }
    public DateTime GalvorioPackageNoBindDate { get; set; }
    public string SourceBillNo { get; set; }
    public string? FMapId { get; set; }
}
