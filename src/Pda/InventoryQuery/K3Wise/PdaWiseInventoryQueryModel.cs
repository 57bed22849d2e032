/*
 * Inventory-query model that keeps all of the base PdaInventoryQueryModel behaviour and only
 * reports its own class name as its Key.
 */
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
namespace Lanvirex.Application.Pda.InventoryQuery.K3Wise
{
    public class PdaWiseInventoryQueryModel : PdaInventoryQueryModel
    {
        public override string Key => nameof(PdaWiseInventoryQueryModel);

        public PdaWiseInventoryQueryModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
