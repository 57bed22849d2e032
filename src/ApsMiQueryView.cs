/*
 * Builds the schedule list rows by joining orders with their materials, sorted by delivery time
 * ascending.
 */
namespace Lanvirex.Application;

/// <summary>排程列表：已审核的制令单与其排程单</summary>
public class ApsMiQueryView : PrdMiQueryView<ApsIndexOutput>
{
    /// <summary>
    /// ApsMiId is taken only when the joined bill belongs to this order, so unscheduled orders get
    /// null; BeginDate, EndDate and the delivery and inventory risk fields are left unset by this
    /// query.
    /// </summary>
    public override ISugarQueryable<ApsIndexOutput> Select(ISugarQueryable<PrdMi, ApsMi> query) =>
        query.LeftJoin<BdMaterial>((bo, kit, mat) => mat.Id == bo.MaterialId).OrderBy((bo, kit, mat) => bo.DeliveryTime).Select((bo, kit, mat) => new ApsIndexOutput
        {
            MiId = bo.Id,
            ApsMiId = kit.MiId == bo.Id ? kit.Id : null,
            MiBillNo = bo.BillNo,
            EsBillNo = bo.EsBillNo,
            MaterialNumber = mat.Number,
            MaterialName = mat.Name,
            Qty = bo.Qty,
            ScheduleQty = kit.ScheduleQty,
            Status = kit.Status,
            FollowLineBillNo = bo.FollowLineBillNo,
            MaterialGroupPriority = bo.MaterialGroupPriority,
            DeliveryTime = bo.DeliveryTime,
        });
}
