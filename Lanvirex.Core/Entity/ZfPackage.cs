/*
 * Holds a packing job and its packages. The ERP fields are dynamic, so their types are known only
 * at runtime and type mistakes surface then. BoxQty and PalletQty are decimals, while TailQty
 * stays dynamic.
 */
namespace Lanvirex.Core.Entity;

public class ZfPackage
{
    public long Id { get; set; }
    public dynamic ErpBillNo { get; set; }
    public dynamic ErpId { get; set; }
    public dynamic ErpEntryId { get; set; }
    public dynamic BillQty { get; set; }
    public dynamic MaterialNumber { get; set; }
    public dynamic MaterialName { get; set; }
    public decimal BoxQty { get; set; }
    public decimal PalletQty { get; set; }
    public dynamic TailQty { get; set; }
    public List<ZfPackDetails> PackDetails { get; set; }
    public dynamic BatchNo { get; set; }
    public dynamic MaterialSpec { get; set; }
    public dynamic FMapNumber { get; set; }
    public dynamic FMapName { get; set; }
    public DateTime CreateTime { get; set; }
    public string BillNo { get; set; }
}
