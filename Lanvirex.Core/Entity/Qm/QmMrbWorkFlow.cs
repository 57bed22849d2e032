namespace Lanvirex.Core.Entity.Qm;

public class QmMrbWorkFlow
{
    public long Id { get; set; }
    public string BillNo { get; set; }
    public bool IsInner { get; set; }
    public long? BdWarehouseId { get; set; }
    public string DocumentStatus { get; set; }
    public string JudgeStatus { get; set; }
    public long QmInspectPlanId { get; set; }
    public long QmInspectReportId { get; set; }
    public DateTime CreateTime { get; set; }
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
}
