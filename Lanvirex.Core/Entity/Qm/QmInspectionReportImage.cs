namespace Lanvirex.Core.Entity.Qm;

public class QmInspectionReportImage
{
    public long Id { get; set; }
    public string ImageName { get; set; }
    public string ImagePath { get; set; }
    public string Suffix { get; set; }
    public string ImageUrl { get; set; }
    public long MaterialId { get; set; }
    public long SupplierId { get; set; }
    public string ReceiveBillNo { get; set; }
    public string StkReceiveBillNo { get; set; }
    public long ReceiveEntryId { get; set; }
    public bool IsDefective { get; set; }
    public DateTime CreateTime { get; set; }
    public long CreateUserId { get; set; }
    public string CreateUserName { get; set; }
}
