using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class StkTask : BillEntityBase
{
    public IEnumerable<object> Entries { get; set; }
    public long Id { get; set; }
    public string SrcBillKey { get; set; }
    public long SrcBillId { get; set; }
    public StkTaskStatus Status { get; set; }
    public object[] BillNo { get; set; }
    public string SrcBillType { get; set; }
    public int WarehouseId { get; set; }
    public string SrcBillNo { get; set; }
}
