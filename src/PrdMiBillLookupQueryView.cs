/*
 * Lookup view for picking production orders in scheduling. Each order is projected with its
 * material number and name and its APS-generated flag.
 */
namespace Lanvirex.Application;

/// <summary>排程-制令单选择</summary>
public class PrdMiBillLookupQueryView : PrdMiQueryView<ApsMiBillLookupQueryOutput>
{
    /// <summary>
    /// Material is a left join, so an order without a material still appears with empty material
    /// fields; rows are sorted by bill number.
    /// </summary>
    public override ISugarQueryable<ApsMiBillLookupQueryOutput> Select(ISugarQueryable<PrdMi, ApsMi> query) =>
        query.LeftJoin<BdMaterial>((bo, kit, mat) => mat.Id == bo.MaterialId).OrderBy((bo, kit, mat) => bo.BillNo).Select((bo, kit, mat) => new ApsMiBillLookupQueryOutput
        {
            Id = bo.Id,
            BillNo = bo.BillNo,
            EsBillNo = bo.EsBillNo,
            MaterialNumber = mat.Number,
            MaterialName = mat.Name,
            Qty = bo.Qty,
            DeliveryTime = bo.DeliveryTime,
            IsApsGenerated = bo.IsApsGenerated,
        });
}
