using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class StkTransfer : BillEntityBase
{
    public long Id { get; set; }
    public string CreateUserName { get; set; }
    public string BillType { get; set; }
    public string BillNo { get; set; }
    public int? WarehouseId { get; set; }
    public DateTime Date { get; set; }
    public string EsBillNo { get; set; }
    public string EsId { get; set; }
    public string Memo { get; set; }
    public string PushFlag { get; set; }
    public DocumentStatus DocumentStatus { get; set; }
}
