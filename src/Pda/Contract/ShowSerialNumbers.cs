/*
 * Same serial-number and material fields as PDASerialNumbers, but as a data contract with no
 * logic.
 */
namespace Lanvirex.Application.Pda.Contract
{
    public class ShowSerialNumbers
    {
        public string DetailId { get; set; }

        public long SerialNumberId { get; set; }

        public string SerialNumber { get; set; }
        
        public string MaterialId { get; set; }

        public string MaterialNumber { get; set; }

        public string MaterialName { get; set; }

        public decimal SQty { get; set; }

        /// <summary>
        /// Non-nullable, unlike PDASerialNumbers.IsNew, so an unset value reads as false.
        /// </summary>
        public bool IsNew { get; set; }
    }
}
