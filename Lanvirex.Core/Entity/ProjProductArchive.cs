namespace Lanvirex.Core.Entity;

public class ProjProductArchive : BdEntityBase
{
    public long Id { get; set; }
    public string MoBillNo { get; set; }
    public string PpbomBillNo { get; set; }
    public string Barcode { get; set; }
    public decimal Qty { get; set; }
    public long BarcodeId { get; set; }
    public string MaterialId { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public string MaterialSpec { get; set; }
    public string BatchNo { get; set; }
    public string UnitId { get; set; }
    public string UnitNumber { get; set; }
    public string UnitName { get; set; }
    public long? TenantId { get; set; }
    public decimal ProductQty { get; set; }
    public bool IsDelete { get; set; }
    public bool IsForbid { get; set; }
    public DateTime CreateTime { get; set; }
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
    public string OperatorId { get; set; }
    public string OperatorNumber { get; set; }
    public string OperatorName { get; set; }
    public string Number { get; set; }
    public string Name { get; set; }
}
