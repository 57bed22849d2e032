/*
 * Contract for fetching material requirements for the given PrdMi records, plus inventory and
 * purchase in-transit summaries for material unit keys, each as a dictionary keyed by long.
 */
using Lanvirex.Core.Entity;

namespace Lanvirex.Application
{
    public interface IMaterialKitDataProvider
    {
        Task<Dictionary<long, List<MiMaterialRequirement>>> GetMiMaterialRequirements(List<PrdMi> mis);

        Task<Dictionary<long, InventorySummary>> GetInventories(List<MaterialUnitKey> materialUnitKeys);

        Task<Dictionary<long, PurchaseInTransitSummary>> GetPurchaseInTransit(List<MaterialUnitKey> materialUnitKeys);
    }
}
