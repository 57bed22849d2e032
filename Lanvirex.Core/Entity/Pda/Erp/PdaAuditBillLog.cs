namespace Lanvirex.Core.Entity.Pda.Erp;

public class PdaAuditBillLog
{
    public DateTime CreateTime { get; set; }
    public DateTime? UpdateTime { get; set; }
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
    public long UpdateUserId { get; set; }
    public string UpdateUserName { get; set; }
    public bool IsDelete { get; set; }
    public long TranId { get; set; }
    public string TargetKey { get; set; }
    public string AuditBillId { get; set; }
    public string Result { get; set; }
    public string Extra1 { get; set; }
    public string Extra2 { get; set; }
    public string Extra3 { get; set; }
}
