namespace Lanvirex.Core.Entity;

public class QmReInspectionLog
{
    public long Id { get; set; }
    public long? MaterialId { get; set; }
    public long? WhLocId { get; set; }
    public string LotNo { get; set; }
    public decimal? InspectQty { get; set; }
    public string InspectResult { get; set; }
    public string InspectComment { get; set; }
    public string InspectDate { get; set; }
    public int InspectorId { get; set; }
    public string InspectorUserName { get; set; }
    public DateTime InspectionTime { get; set; }
    public decimal? OhdQty { get; set; }
    public string Org { get; set; }
    public long? WhAreaId { get; set; }
    public long? WarehouseId { get; set; }
    public long TenantId { get; set; }
    public DateTime CreateTime { get; set; }
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
}
