/*
 * Plain data shape for one serial-number entry tied to a detail row, with its material identity
 * and an SQty amount.
 */
namespace Lanvirex.Application.Pda.Bill.Model.Bill
{
    public class PDASerialNumbers
    {
        public string DetailId { get; set; }

        public long SerialNumberId { get; set; }

        public string SerialNumber { get; set; }

        public string MaterialId { get; set; }

        public string MaterialNumber { get; set; }

        public string MaterialName { get; set; }

        public decimal SQty { get; set; }

        /// <summary>
        /// Nullable, so an entry can leave IsNew unset.
        /// </summary>
        public bool? IsNew { get; set; }
    }
}
