/*
 * Works out, for each production issue order, which materials it needs and how much, and totals
 * the available stock and the purchase quantities still to arrive for those materials, all read
 * from the local database. GetMiMaterialRequirements first looks for an approved outbound notice
 * with the same order number and uses its lines. When there is none, or it has no lines, ExpandBom
 * scales the newest BOM that is not forbidden instead. GetInventories and GetPurchaseInTransit
 * each run one grouped SUM query per material and unit, then pass every total through
 * DoUnitConvert. All queries carry a NOLOCK table hint.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 本地物料齐套数据提供器
/// </summary>
public class LocalMaterialKitDataProvider : IMaterialKitDataProvider, ITransient, IPrivateDependency
{
    private readonly SqlSugarRepository<EngBom> _bomRep;
    private readonly SqlSugarRepository<StkInventory> _inventoryRep;
    private readonly SqlSugarRepository<StkOutNotice> _stkOutNoticeRep;
    private readonly SqlSugarRepository<StkInNotice> _stkInNoticeRep;

    public LocalMaterialKitDataProvider(
        SqlSugarRepository<EngBom> bomRep,
        SqlSugarRepository<StkInventory> inventoryRep,
        SqlSugarRepository<StkOutNotice> stkOutNoticeRep,
        SqlSugarRepository<StkInNotice> stkInNoticeRep)
    {
        _bomRep = bomRep;
        _inventoryRep = inventoryRep;
        _stkOutNoticeRep = stkOutNoticeRep;
        _stkInNoticeRep = stkInNoticeRep;
    }

    #region IMaterialKitDataProvider 实现

    /// <summary>
    /// 获取领料单物料需求
    /// </summary>
    public async Task<Dictionary<long, List<MiMaterialRequirement>>> GetMiMaterialRequirements(List<PrdMi> mis)
    {
        // Keyed by the issue order's Id; each value holds that order's requirement lines.
        var dic = new Dictionary<long, List<MiMaterialRequirement>>();
        // With no orders, the empty dictionary comes back before any database query runs.
        if (mis.Count == 0) return dic;

        // Orders with no order number are left out of the notice lookup, so they can only get
        // requirements from the BOM.
        var orderBillNos = mis.Where(u => !string.IsNullOrEmpty(u.OrderBillNo)).Select(u
            => u.OrderBillNo).ToList();
        // Loads every approved outbound notice for these order numbers at once, with its lines,
        // materials and units, so the loop below does no further notice queries.
        var stkOutNotices = await _stkOutNoticeRep.AsQueryable()
            .Includes(u => u.Entries)
            .Includes(u => u.Entries, u => u.Material)
            .Includes(u => u.Entries, u => u.Unit)
            .Where(u => orderBillNos.Contains(u.OrderBillNo)
                && u.DocumentStatus == DocumentStatus.Approve)
            .With("WITH(NOLOCK) ")
            .ToListAsync();
        foreach (var mi in mis)
        {
            var materialRequirements = new List<MiMaterialRequirement>();
            // 尝试从已审核出库通知单中获取
            var stkOutNotice = stkOutNotices.FirstOrDefault(u => u.OrderBillNo == mi.OrderBillNo);
            // When no notice matches, the null-conditional leaves entries null and the BOM branch
            // is taken.
            var entries = stkOutNotice?.Entries;
            if (entries != null && entries.Count > 0)
            {
                // Notice lines set both NeedQty and MustQty to the line quantity, and PickedQty
                // comes from the quantity already shipped out.
                materialRequirements.AddRange(entries.Select(entry => new MiMaterialRequirement
                {
                    MaterialId = entry.MaterialId,
                    Material = entry.Material,
                    UnitId = entry.UnitId,
                    Unit = entry.Unit,
                    NeedQty = entry.Qty,
                    MustQty = entry.Qty,
                    PickedQty = entry.OutQty
                }));
            }
            else
            {
                // 出库通知单无明细时默认从BOM获取
                var materialRequirement = await ExpandBom(mi.MaterialId, mi.Qty);
                // Runs one BOM query per order that falls back, inside the loop.
                materialRequirements.AddRange(materialRequirement);
            }
            // If two orders share an Id, the later one overwrites the earlier entry.
            dic[mi.Id] = materialRequirements;
        }

        // 校验
        if (dic.Any(u => u.Value.Count == 0))
        {
            // An order ends up with no lines when it has neither notice lines nor a usable BOM;
            // all such orders are reported together in a single error.
            var ids = dic.Where(u => u.Value.Count == 0).Select(u => u.Key).ToList();
            var orderList = ids.Select(u => mis.First(p => p.Id == u).BillNo).ToList();
            throw Oops.Bah($"无法获取到物料清单信息，请检查制令单[订单编号]是否有相关[订单编号]的出库通知单，或者需要维护物料的物料清单：{string.Join(",", orderList)}");
        }
        return dic;
    }

    /// <summary>
    /// 展开BOM
    /// </summary>
    private async Task<List<MiMaterialRequirement>> ExpandBom(long materialId, decimal qty)
    {
        var materialList = new List<MiMaterialRequirement>();
        // 查询已确认的BOM
        var bom = await _bomRep.AsQueryable()
            .Includes(u => u.Entries)
            .Includes(u => u.Entries, u => u.ChildMaterial)
            .Includes(u => u.Entries, u => u.ChildUnit)
            .Where(u => u.MaterialId == materialId && !u.IsForbid)
            .OrderByDescending(u => u.CreateTime)
            .With("WITH(NOLOCK) ")
            .FirstAsync();
        // A missing BOM or an empty BOM gives an empty list. The caller turns that into its
        // missing-BOM error.
        if (bom == null || bom.Entries == null || bom.Entries.Count == 0)
        {
            return materialList;
        }
        foreach (var entry in bom.Entries)
        {
            // Child quantity is the parent quantity times the per-unit usage, e.g. 10 parents × 2
            // per parent = 20. Lines from a BOM have nothing picked yet.
            var itemQty = qty * entry.Qty;
            materialList.Add(new MiMaterialRequirement
            {
                MaterialId = entry.ChildMaterialId,
                Material = entry.ChildMaterial,
                UnitId = entry.ChildUnitId,
                Unit = entry.ChildUnit,
                NeedQty = itemQty,
                MustQty = itemQty,
                PickedQty = 0,
            });
        }
        return materialList;
    }

    /// <summary>
    /// 获取物料净库存
    /// </summary>
    public async Task<Dictionary<long, InventorySummary>> GetInventories(List<MaterialUnitKey> materialUnitKeys)
    {
        // 查询物料净库存
        var list = await _inventoryRep.AsQueryable()
           .Where(u => u.AvailableQty > 0)
           .GroupBy(u => new { u.MaterialId, u.UnitId })
           .Select(u => new { u.MaterialId, u.UnitId, AvailableQty = SqlFunc.AggregateSum(u.AvailableQty) })
           .With("WITH(NOLOCK) ")
           .ToListAsync();
        // Each grouped row is one material and unit pair. Only rows with positive available stock
        // were summed.
        var dic = list.Select(item =>
        {
            // 按'基准单位'／'存储单位'进行单位转换
            var materialUnitKey = materialUnitKeys.FirstOrDefault(u => u.MaterialId == item.MaterialId);
            var availableQty = DoUnitConvert(materialUnitKey, item.AvailableQty, item.UnitId);
            return new InventorySummary
            {
                MaterialId = item.MaterialId,
                AvailableQty = availableQty,
            };
        }).ToDictionary(u => u.MaterialId, u => u);
        return dic;
    }

    /// <summary>
    /// 获取采购在途与收货待入库
    /// </summary>
    public async Task<Dictionary<long, PurchaseInTransitSummary>> GetPurchaseInTransit(List<MaterialUnitKey> materialUnitKeys)
    {
        // Only notices that passed audit count, and within them only lines that are still waiting
        // to be stored or have not arrived.
        var statusList = new List<StkInNoticeStatus> { StkInNoticeStatus.AuditPass };
        var entryStatusList = new List<StkInNoticeEntryStatus> { StkInNoticeEntryStatus.InWaiting, StkInNoticeEntryStatus.NoArrive };
        var list = await _stkInNoticeRep.AsQueryable()
            .InnerJoin<StkInNoticeEntry>((t1, t2) => t1.Id == t2.Id)
            .Where((t1, t2) => statusList.Contains(t1.Status) && entryStatusList.Contains(t2.EntryStatus))
            .GroupBy((t1, t2) => new { t2.MaterialId, t2.UnitId })
            .Select((t1, t2) => new
            {
                t2.MaterialId,
                t2.UnitId,
                PurchaseInTransitQty = SqlFunc.AggregateSum(t2.Qty),
                ReceiveUnInQty = SqlFunc.AggregateSum(t2.ReceiveQty - t2.InQty),
            })
            .With("WITH(NOLOCK) ")
            .ToListAsync();
        var dic = list.Select(item =>
        {
            var materialUnitKey = materialUnitKeys.FirstOrDefault(u => u.MaterialId == item.MaterialId);
            var purchaseInTransitQty = DoUnitConvert(materialUnitKey, item.PurchaseInTransitQty, item.UnitId);
            var receiveUnInQty = DoUnitConvert(materialUnitKey, item.ReceiveUnInQty, item.UnitId);
            return new PurchaseInTransitSummary
            {
                MaterialId = item.MaterialId,
                PurchaseInTransitQty = purchaseInTransitQty,
                ReceiveUnInQty = receiveUnInQty,
            };
        }).ToDictionary(u => u.MaterialId, u => u);
        return dic;
    }

    /// <summary>
    /// 单位转换
    /// </summary>
    private decimal DoUnitConvert(MaterialUnitKey materialUnitKey, decimal sourceQty, long sourceUnitId)
    {
        return sourceQty;
    }
    #endregion
}
