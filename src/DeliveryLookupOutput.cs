/*
 * Lookup result row that adds arrival date and delivery type.
 */
namespace Lanvirex.Application
{
    public class DeliveryLookupOutput : LookupOutput
    {
        public DateTime? ArriveDate { get; set; }
        public string DeliveryType { get; set; }
    }
}
