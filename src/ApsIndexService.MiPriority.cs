/*
 * Turns a list of manufacturing-order ids into an ordered list of ApsMiOrderDto for scheduling.
 * Each method loads the PrdMi records and clusters them by FollowLineBillNo. It orders the
 * clusters by a reference delivery time and sorts the records inside each cluster. It then rejects
 * any record without a delivery time and projects each one with its material's working minutes.
 * The two methods currently run the same steps, so the same ids give the same order; they share
 * only the Rep repository.
 */
using Mapster;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application;

public partial class ApsIndexService : IDynamicApiController, ITransient, IPrivateDependency
{
  /// <summary>
  /// 根据客户优先客户交期优先算法排序制令单优先级
  /// </summary>
  /// <param name="miIds"></param>
  /// <returns></returns>
  private async Task<List<ApsMiOrderDto>> Query客户优先客户交期优先(List<long> miIds)
  {
    // Ids with no matching record are simply absent. An empty miIds yields an empty result,
    // because every later step iterates over this list.
    var miList = await Rep.Change<PrdMi>().AsQueryable().IncludeNavCol(false).Where(t1 => miIds.Contains(t1.Id)).ToListAsync();

    // Each group's key time is the DeliveryTime of the first record with the group's smallest
    // MaterialGroupPriority. For example, priorities 1 (due day 5) and 3 (due day 1) give day 5.
    // Groups are then ordered ascending by that time, and a null key sorts first.
    var groups = miList.GroupBy(m => m.FollowLineBillNo).Select(g =>
          new
          {
            g.Key,
            MinPriorityDeliveryTime = g.First(x => x.MaterialGroupPriority == g.Min(y => y.MaterialGroupPriority)).DeliveryTime // 获取优先级最高的制令单的交期作为比较基准
          }).ToList().OrderBy(x => x.MinPriorityDeliveryTime).ToList();
    var finalList = new List<PrdMi>();
    foreach (var group in groups)
    {
      // Inside a group the largest MaterialGroupPriority comes first, with ties broken by earlier
      // DeliveryTime. The example group therefore emits priority 3 before priority 1.
      var sortedMis = miList.Where(m => m.FollowLineBillNo == group.Key)
                            .OrderByDescending(m => m.MaterialGroupPriority)
                            .ThenBy(m => m.DeliveryTime)
                            .ToList();
      finalList.AddRange(sortedMis);
    }


    var orders = new List<ApsMiOrderDto>();

    // This check runs after sorting, so one null delivery time aborts the whole call, and the
    // message lists every offending BillNo.
    var deliveryNullList = finalList.Where(r => r.DeliveryTime is null).ToList();
    if (deliveryNullList.Any())
    {
      throw new Exception($"制令单没有交期时间: [{string.Join(",", deliveryNullList.Select(r => r.BillNo).ToList())}]");
    }

    var materialIds = finalList.Select(m => m.MaterialId).Distinct().ToList();
    // All needed material lines are fetched in one query rather than one per order.
    var materialLines = await Rep.Change<ApsMaterialLine>().AsQueryable().Where(r => materialIds.Contains(r.MaterialId)).ToListAsync();
    foreach (var mi in finalList)
    {
      // If a material has several line rows, only the first one returned is used; a material with
      // none gets 0.
      var workingHours = materialLines.FirstOrDefault(r => r.MaterialId == mi.MaterialId)?.WorkingMinutes ?? 0;
      // Qty and CalcQty hold the unfinished remainder, while MoQty keeps the full quantity: Qty
      // 100 with HeadFinishQty 30 gives 70 and 100. DeliveryTime is cut to its date; nulls were
      // already rejected above.
      ApsMiOrderDto apsMiOrderDto = new()
      {
        MiId = mi.Id,
        MiBillNo = mi.BillNo,
        MaterialId = mi.MaterialId,
        Qty = mi.Qty - mi.HeadFinishQty,
        CalcQty = mi.Qty - mi.HeadFinishQty,
        DeliveryTime = (mi.DeliveryTime ?? DateTime.MaxValue).Date,
        JobSwitchTime = mi.Material.JobSwitchTime,
        WorkingHours = workingHours,
        MoQty = mi.Qty,
        FollowLineBillNo = mi.FollowLineBillNo,
        MaterialGroupPriority = mi.MaterialGroupPriority,
      };

      orders.Add(apsMiOrderDto);
    }

    return orders;
  }

  /// <summary>
  /// 根据客户交期优先算法排序制令单优先级, 按交期优先
  /// </summary>
  /// <param name="miIds"></param>
  /// <returns></returns>
  private async Task<List<ApsMiOrderDto>> Query客户交期优先(List<long> miIds)
  {
    var miList = await Rep.Change<PrdMi>().AsQueryable().IncludeNavCol(false).Where(t1 => miIds.Contains(t1.Id)).ToListAsync();
    // Same grouping and group ordering as in Query客户优先客户交期优先, written out separately, so editing
    // one method leaves the other unchanged.
    var groups = miList.GroupBy(m => m.FollowLineBillNo).Select(g =>
          new
          {
            g.Key,
            MinPriorityDeliveryTime = g.First(x => x.MaterialGroupPriority == g.Min(y => y.MaterialGroupPriority)).DeliveryTime // 获取优先级最高的制令单的交期作为比较基准
          }).ToList().OrderBy(x => x.MinPriorityDeliveryTime).ToList();
    var finalList = new List<PrdMi>();
    foreach (var group in groups)
    {
      var sortedMis = miList.Where(m => m.FollowLineBillNo == group.Key)
                            .OrderByDescending(m => m.MaterialGroupPriority)
                            .ThenBy(m => m.DeliveryTime)
                            .ToList();
      finalList.AddRange(sortedMis);
    }
    var orders = new List<ApsMiOrderDto>();

    // As in the first method, a missing delivery time aborts the call before any DTO is built.
    var deliveryNullList = finalList.Where(r => r.DeliveryTime is null).ToList();
    if (deliveryNullList.Any())
    {
      throw new Exception($"制令单没有交期时间: [{string.Join(",", deliveryNullList.Select(r => r.BillNo).ToList())}]");
    }

    var materialIds = finalList.Select(m => m.MaterialId).Distinct().ToList();
    var materialLines = await Rep.Change<ApsMaterialLine>().AsQueryable().Where(r => materialIds.Contains(r.MaterialId)).ToListAsync();
    foreach (var mi in finalList)
    {
      var workingHours = materialLines.FirstOrDefault(r => r.MaterialId == mi.MaterialId)?.WorkingMinutes ?? 0;
      ApsMiOrderDto apsMiOrderDto = new()
      {
        MiId = mi.Id,
        MiBillNo = mi.BillNo,
        MaterialId = mi.MaterialId,
        Qty = mi.Qty - mi.HeadFinishQty,
        CalcQty = mi.Qty - mi.HeadFinishQty,
        DeliveryTime = (mi.DeliveryTime ?? DateTime.MaxValue).Date,
        JobSwitchTime = mi.Material.JobSwitchTime,
        WorkingHours = workingHours,
        MoQty = mi.Qty,
        FollowLineBillNo = mi.FollowLineBillNo,
        MaterialGroupPriority = mi.MaterialGroupPriority,
      };

      orders.Add(apsMiOrderDto);
    }

    return orders;
  }
}
