using Lanvirex.Core.Enum;

namespace Lanvirex.Core.Entity;

public class ProjDelivery : BillEntityBase
{
    public string BillNo { get; set; }
    public DocumentStatus DocumentStatus { get; set; }
    public string Memo { get; set; }
    public string DeliveryType { get; set; }
    public DateTime? ArriveDate { get; set; }
    public string SupplyNumber { get; set; }
    public object? ReceivingAddress { get; set; }
    public string ShippingAddress { get; set; }
    public IEnumerable<object> Entries { get; set; }
    public long Id { get; set; }
    public string CreateUserPhone { get; set; }
}
