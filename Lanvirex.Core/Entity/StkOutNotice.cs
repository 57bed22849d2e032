using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class StkOutNotice : EntityBase
{
    public long Id { get; set; }
    public List<object> Entries { get; set; }
    public string OrderBillNo { get; set; }
    public DocumentStatus DocumentStatus { get; set; }
    public int? WarehouseId { get; set; }
    public int? CustomerId { get; set; }
    public int? DepartmentId { get; set; }
    public DateTime Date { get; set; }
    public string EsBillNo { get; set; }
    public string EsId { get; set; }
    public string Memo { get; set; }
    public long? SupplierId { get; set; }
    public string WorkBillNo { get; set; }
    public long? ProductMaterialId { get; set; }
    public decimal OrderQty { get; set; }
    public int BillNo { get; set; }
    public string Status { get; set; }
    public string AllocateStatus { get; set; }
    public string BillType { get; set; }
    public string ReceiveAddress { get; set; }
    public string Warehouse { get; set; }
    public string Department { get; set; }
    public string Supplier { get; set; }
    public string Customer { get; set; }
    public string PushFlag { get; set; }
    public string? PBgkCombo { get; set; }
    public dynamic PBgkBase1Name { get; set; }
    public dynamic PBgkBase1StaffNumber { get; set; }
    public string PurOrderBillId { get; set; }
    public string PurOrderBillNo { get; set; }
}
