namespace Lanvirex.Core.Entity.Qm;

public class QmInspectPlan : BillEntityBase
{
    public long? Id { get; set; }
    public long? MaterialId { get; set; }
    public List<object> Entries { get; set; }
    public string BillNo { get; set; }
    public long WarehouseId { get; set; }
    public long InspectMaterialCategoryId { get; set; }
    public DateTime Date { get; set; }
    public string Status { get; set; }
    public string DocumentStatus { get; set; }
    public string Standard { get; set; }
    public string DataSource { get; set; }
    public string InspectionBasis { get; set; }
    public long? SupplierId { get; set; }
    public string VersionNumber { get; set; }
    public DateTime CreateTime { get; set; }
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
    public string Memo { get; set; }
    public string InspectMaterialCategory { get; set; }
    public DateTime? UpdateTime { get; set; }
    public long UpdateUserId { get; set; }
    public string UpdateUserName { get; set; }
}
