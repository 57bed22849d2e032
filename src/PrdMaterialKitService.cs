/*
 * Calculates how completely each non-cancelled production order's materials are covered by stock,
 * saves one kit header with per-material entries for each order, supplies the query layout
 * defaults, and reads and writes per-entry purchase details. Calculate gets requirements,
 * inventory and in-transit figures once from a data provider, then handles the orders in
 * delivery-time, plan-finish-date and id order. One in-memory stock cache is shared across that
 * loop, so earlier orders use up stock before later ones see it. Headers are then added or updated
 * by order id inside one unit of work. CreateKitHeader leaves IsComplete false, and
 * BeforeSaveHandle sets it from the entries in the before-add and before-update hooks.
 */
using Admin.NET.Core;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Extension;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

/// <summary>
/// 物料齐套服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "PrdMaterialKit", Order = 100)]
public class PrdMaterialKitService : LanvirexBaseService<Lanvirex.Core.Entity.PrdMaterialKit>
{
    /// <summary>
    /// Resolved from the service provider in the constructor and used only by Calculate to get the
    /// data provider; GetService returns null when the factory is not registered.
    /// </summary>
    private readonly MaterialKitDataProviderFactory _materialKitDataProviderFactory;

    public PrdMaterialKitService(IServiceProvider serviceProvider, SqlSugarRepository<Lanvirex.Core.Entity.PrdMaterialKit> rep) : base(serviceProvider, rep)
    {
        _materialKitDataProviderFactory = serviceProvider.GetService<MaterialKitDataProviderFactory>();
    }

    #region 查询

    /// <summary>
    /// 自定义查询
    /// </summary>
    /// <returns></returns>
    protected override IQueryDefine GetQueryDefine()
    {
        return new PrdBillQueryDefine();
    }

    /// <summary>
    /// 自定义查询结果列
    /// </summary>
    /// <returns></returns>
    protected override List<Model.ListColumn> GetCustomQueryListColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var columns = base.GetCustomQueryListColumns(columnInfos);
        // First throws if the base column list lacks one of these fields. The tips state the same
        // formulas Calculate uses for virtual inventory, shortage and demand difference.
        columns.First(u => u.FieldName == nameof(PrdMaterialKitOutput.Entries_VirtualInventoryQty)).Tip = "虚拟库存数量 = 采购在途数量 + 已暂收未入库数量 + 库存数量";
        columns.First(u => u.FieldName == nameof(PrdMaterialKitOutput.Entries_MaterialShortageQty)).Tip = "缺料数量 = 库存数量 - 未领数量";
        columns.First(u => u.FieldName == nameof(PrdMaterialKitOutput.Entries_TotalDemandDiffQty)).Tip = "总需求差异数量 = 虚拟库存数量 - 未领数量";
        return columns;
    }

    /// <summary>
    /// 自定义查询默认搜索列
    /// </summary>
    /// <returns></returns>
    protected override List<Model.LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // Default quick-search fields: like-matches on text, a date range on calculation time and
        // an equals select on the completion flag.
        return new List<Model.LiteSearchColumn>()
        {
            new(){ FieldName=nameof(PrdMaterialKitOutput.MiBillNo),Op=DataQueryOp.Like,InputCtrl=Model.InputCtrlType.Input},
            new(){ FieldName=nameof(PrdMaterialKitOutput.CalculationTime),Op=DataQueryOp.Between,InputCtrl=Model.InputCtrlType.DateRange},
            new(){ FieldName=nameof(PrdMaterialKitOutput.IsComplete),Op=DataQueryOp.Equals,InputCtrl=Model.InputCtrlType.Select},
            new() { FieldName=nameof(PrdMaterialKitOutput.ProductMaterialNumber), Op = DataQueryOp.Like, InputCtrl=Model.InputCtrlType.Input},
            new() { FieldName=nameof(PrdMaterialKitOutput.ProductMaterialName), Op = DataQueryOp.Like, InputCtrl=Model.InputCtrlType.Input},
            new() { FieldName=nameof(PrdMaterialKitOutput.Entries_MaterialNumber), Op = DataQueryOp.Like, InputCtrl=Model.InputCtrlType.Input},
            new() { FieldName=nameof(PrdMaterialKitOutput.Entries_MaterialName), Op = DataQueryOp.Like, InputCtrl=Model.InputCtrlType.Input},
        };
    }

    /// <summary>
    /// 自定义查询默认显示的字段名
    /// </summary>
    /// <returns></returns>
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // Header fields come first, then the Entries_ fields from each row's entries, in the order
        // they are shown by default.
        return new List<string>()
        {
            nameof(PrdMaterialKitOutput.MiBillNo),
            nameof(PrdMaterialKitOutput.CalculationTime),
            nameof(PrdMaterialKitOutput.IsComplete),
            nameof(PrdMaterialKitOutput.MaxProducibleQty),
            nameof(PrdMaterialKitOutput.ProductMaterialNumber),
            nameof(PrdMaterialKitOutput.ProductMaterialName),
            nameof(PrdMaterialKitOutput.ProductMaterialSpecification),
            nameof(PrdMaterialKitOutput.PlanQty),
            nameof(PrdMaterialKitOutput.Entries_Seq),
            nameof(PrdMaterialKitOutput.Entries_MaterialNumber),
            nameof(PrdMaterialKitOutput.Entries_MaterialName),
            nameof(PrdMaterialKitOutput.Entries_UnitNumber),
            nameof(PrdMaterialKitOutput.Entries_UnitName),
            nameof(PrdMaterialKitOutput.Entries_NeedQty),
            nameof(PrdMaterialKitOutput.Entries_MustQty),
            nameof(PrdMaterialKitOutput.Entries_PickedQty),
            nameof(PrdMaterialKitOutput.Entries_UnPickedQty),
            nameof(PrdMaterialKitOutput.Entries_PurchaseInTransitQty),
            nameof(PrdMaterialKitOutput.Entries_ReceiveUnInQty),
            nameof(PrdMaterialKitOutput.Entries_InventoryQty),
            nameof(PrdMaterialKitOutput.Entries_VirtualInventoryQty),
            nameof(PrdMaterialKitOutput.Entries_MaterialShortageQty),
            nameof(PrdMaterialKitOutput.Entries_TotalDemandDiffQty),
            nameof(PrdMaterialKitOutput.Entries_IsItemComplete),
            nameof(PrdMaterialKitOutput.Entries_PurchaseDeliveryDate),
            nameof(PrdMaterialKitOutput.Entries_ActualDeliveryDate),
            nameof(PrdMaterialKitOutput.Entries_PurchaserName),
            nameof(PrdMaterialKitOutput.Entries_PurSupplierName),
            nameof(PrdMaterialKitOutput.CreateTime)
        };
    }

    #endregion

    #region 单据行为

    /// <summary>
    /// 保存之前
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnBeforeAdd(Core.Entity.PrdMaterialKit entity)
    {
        // Runs the base hook first, then derives the header's completion flag.
        base.OnBeforeAdd(entity);
        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// 更新之前
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnBeforeUpdate(Core.Entity.PrdMaterialKit entity)
    {
        // Same order as the add hook, so an update also recomputes the completion flag.
        base.OnBeforeUpdate(entity);
        BeforeSaveHandle(entity);
    }

    /// <summary>
    /// 保存之前处理
    /// </summary>
    /// <param name="entity"></param>
    private void BeforeSaveHandle(Core.Entity.PrdMaterialKit entity)
    {
        // All returns true for an empty entry list. Calculate never saves an empty list, because
        // an order with no requirements throws before its header is built.
        entity.IsComplete = entity.Entries.All(u => u.IsItemComplete);
    }

    #endregion

    /// <summary>
    /// 获取可参与齐套计算的制令单
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("getCanCalculateMis")]
    public async Task<SqlSugarPagedList<PrdMaterialKitCanCalculateMisOutput>> GetCanCalculateMis(PrdMaterialKitCanCalculateMisInput input)
    {
        // Uses the same delivery-time, plan-finish-date, id order that Calculate uses for
        // priority. Each text filter applies only when its input is not blank, and results are
        // paged with NOLOCK reads.
        var result = await Rep.Change<Core.Entity.PrdMi>().AsQueryable()
            .Includes(u => u.Material)
            .Where(u => u.IsCancel == false) // 非取消的
        .WhereIF(!string.IsNullOrWhiteSpace(input.MiBillNo), u => u.BillNo.Contains(input.MiBillNo!))
        .WhereIF(!string.IsNullOrWhiteSpace(input.EsBillNo), u => u.EsBillNo.Contains(input.EsBillNo!))
        .WhereIF(!string.IsNullOrWhiteSpace(input.MaterialNumber), u => u.Material!.Number.Contains(input.MaterialNumber!))
        .WhereIF(!string.IsNullOrWhiteSpace(input.MaterialName), u => u.Material!.Name.Contains(input.MaterialName!))
        .OrderBy(u => u.DeliveryTime)
        .OrderBy(u => u.PlanFinishDate)
        .OrderBy(u => u.Id)
        .Select(u => new PrdMaterialKitCanCalculateMisOutput()
        {
            Id = u.Id,
            BillNo = u.BillNo,
            EsBillNo = u.EsBillNo,
            MaterialNumber = u.Material!.Number,
            MaterialName = u.Material!.Name,
            Qty = u.Qty,
            DeliveryTime = u.DeliveryTime,
            PlanFinishDate = u.PlanFinishDate
        })
        .With(SqlWith.NoLock)
        .ToPagedListAsync(input.Page, input.PageSize);
        return result;
    }

    /// <summary>
    /// 齐套计算
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("calculate")]
    public async Task Calculate(IdsInput input)
    {
        // One timestamp is taken before any work, so every header from this run carries the same
        // calculation time.
        DateTime calculationTime = DateTime.Now;
        //---1、数据初始化---
        //---获取制令单
        var mis = await Rep.Change<Core.Entity.PrdMi>().AsQueryable()
            .Where(u => u.IsCancel == false)
            .WhereIF(input.Ids?.Count > 0, u => input.Ids.Contains(u.Id))
            .OrderBy(u => u.PlanFinishDate)
            .With(SqlWith.NoLock)
            .ToListAsync();
        // When Ids is null or empty, WhereIF adds no id filter and every non-cancelled order is
        // calculated. The error is thrown only when nothing matches.
        if (mis.Count == 0)
            throw Oops.Bah("没有可参与计算的制令单");
        // 预获取物料需求数据
        IMaterialKitDataProvider dataProvider = _materialKitDataProviderFactory.GetDataProvider();
        // Returns requirement rows grouped under each order id; an empty result stops the run.
        var miMaterialRequirements = await dataProvider.GetMiMaterialRequirements(mis);
        if (miMaterialRequirements.Count == 0)
            throw Oops.Bah("没有获取到制令单相关的物料需求清单，请检查数据");
        // 归并数据
        foreach (var miId in miMaterialRequirements.Keys.ToList())
        {
            // Merges rows for the same material within one order. Quantities are summed, and unit
            // and material come from the first row. Example: two rows for one material with
            // MustQty 10 and 4 become one row with MustQty 14.
            var requirements = miMaterialRequirements[miId]
                .GroupBy(r => r.MaterialId)
                .Select(g =>
                {
                    var first = g.First();
                    return new MiMaterialRequirement
                    {
                        MaterialId = first.MaterialId,
                        UnitId = first.UnitId,
                        Material = first.Material,
                        Unit = first.Unit,
                        NeedQty = g.Sum(r => r.NeedQty),
                        MustQty = g.Sum(r => r.MustQty),
                        PickedQty = g.Sum(r => r.PickedQty)
                    };
                })
                .ToList();
            // Replaces this order's list with the merged one; the loop walks a key list copied by
            // ToList, not the live key collection.
            miMaterialRequirements[miId] = requirements;
        }
        // 归并验证参与计算的所有物料单位关系
        var materialUnitKeys = ValidateAndCreateMaterialUnitKeyList(miMaterialRequirements.SelectMany(kvp => kvp.Value).ToList());
        // 批量获取相关的库存数据
        var inventoryDict = await dataProvider.GetInventories(materialUnitKeys);
        // Both lookups below are keyed by material id, even though they are requested per material
        // and unit.
        var purchaseInTransitDict = await dataProvider.GetPurchaseInTransit(materialUnitKeys);
        // 生成库存缓存
        Dictionary<long, InventoryInfo> inventoryInfoDict = inventoryDict.Keys.Union(purchaseInTransitDict.Keys).ToDictionary(key => key, key =>
        {
            // The cache covers every material in either source. Example: available 30, in transit
            // 20, received but not stocked 5 gives InventoryQty 30 and VirtualInventoryQty 55. A
            // material in neither source starts at zero when first used.
            var availableQty = inventoryDict.TryGetValue(key, out var inv) ? inv.AvailableQty : 0;
            var purchaseInTransit = purchaseInTransitDict.TryGetValue(key, out var pit) ? pit : new PurchaseInTransitSummary();
            return new InventoryInfo
            {
                MaterialId = key,
                InventoryQty = availableQty,
                VirtualInventoryQty = purchaseInTransit.PurchaseInTransitQty +
                                     purchaseInTransit.ReceiveUnInQty +
                                     availableQty
            };
        });
        //---2、单据齐套计算---
        var headers = new List<Core.Entity.PrdMaterialKit>();
        // 按照标准优先级排序：优先生产日期升序、计划产出日升序、制令单ID升序
        var prdMiIds = mis.OrderBy(m => m.DeliveryTime)
            .ThenBy(m => m.PlanFinishDate)
            .ThenBy(m => m.Id)
            .Select(m => m.Id)
            .ToList();
        // 按齐套优先级顺序处理
        for (int i = 0; i < prdMiIds.Count; i++)
        {
            // The loop index gives the priority, so position in prdMiIds decides which order draws
            // stock first. Orders are sorted again here by delivery time because the load was
            // ordered only by plan finish date.
            var miId = prdMiIds[i];
            var prdMi = mis.First(u => u.Id == miId);
            // The indexer throws KeyNotFoundException if the provider returned no key for this
            // order; an empty list gives the business error below.
            var requirements = miMaterialRequirements[miId];
            if (requirements.Count == 0)
                throw Oops.Bah($"制令单：{prdMi.BillNo} 没有获取到物料需求清单，请检查数据");
            // 齐套计算
            var entries = new List<Core.Entity.PrdMaterialKitEntry>();
            // 初始化最大可生产数量
            decimal maxProducibleQty = decimal.MaxValue;
            // Entry sequence numbers restart at 1 for each order.
            int seq = 1;
            foreach (var requirement in requirements)
            {
                // The entries' displayed stock figures come from the original provider data, not
                // the running cache. Each entry therefore shows totals as they were before any
                // order was allocated, while shortage and difference use what is left.
                var inventory = inventoryDict.TryGetValue(requirement.MaterialId, out var inv) ? inv : null;
                var purchaseInTransit = purchaseInTransitDict.TryGetValue(requirement.MaterialId, out var pit) ? pit : new PurchaseInTransitSummary();
                // 创建齐套单明细
                var entry = CreateKitEntry(seq++, requirement, inventory, purchaseInTransit);
                entries.Add(entry);
            }
            // 齐套计算 - 单据级
            foreach (var entry in entries)
            {
                // Fully picked lines keep the zero shortage and difference from CreateKitEntry,
                // take no stock from the cache and do not limit the producible quantity.
                if (entry.UnPickedQty <= 0)
                    continue;// 未领数量不大于0的，表示已领完全部物料
                // 计算齐套明细
                var inventoryInfo = inventoryInfoDict.TryGetValue(entry.MaterialId, out var info) ? info : new InventoryInfo();
                // Storing the object back puts materials found in neither source into the cache,
                // so later orders see the same drawn-down instance.
                inventoryInfoDict[entry.MaterialId] = inventoryInfo;
                // 物料最大可生产数量，受制于物料用量/数量的比率
                var itemMaxProducibleQty = entry.MustQty <= 0 ? decimal.MaxValue : inventoryInfo.VirtualInventoryQty / (entry.MustQty / prdMi.Qty);
                // Per-unit usage is MustQty / order Qty, and the item limit is remaining virtual
                // stock divided by that usage. Example: MustQty 200 for Qty 100 gives 2 per unit,
                // and virtual 55 gives 27.5. The lowest item limit wins.
                if (itemMaxProducibleQty < maxProducibleQty)
                {
                    maxProducibleQty = itemMaxProducibleQty;
                }
                // 库存齐套计算
                entry.MaterialShortageQty = inventoryInfo.InventoryQty - entry.UnPickedQty;
                // 虚拟库存齐套计算
                entry.TotalDemandDiffQty = inventoryInfo.VirtualInventoryQty - entry.UnPickedQty;
                // A line is complete when remaining virtual stock covers the unpicked quantity.
                // Example: virtual 55 and unpicked 60 give a difference of -5 and an incomplete
                // line. With stock 30, the shortage is -30.
                entry.IsItemComplete = entry.TotalDemandDiffQty >= 0;
                // 计算中扣减缓存中的可用库存
                inventoryInfo.InventoryQty = Math.Max(0, inventoryInfo.InventoryQty - entry.UnPickedQty);
                // Both running figures are reduced by the unpicked quantity and never go below
                // zero. In the example both become 0, so later orders needing this material get
                // nothing from it.
                inventoryInfo.VirtualInventoryQty = Math.Max(0, inventoryInfo.VirtualInventoryQty - entry.UnPickedQty);
            }
            // 最终可生产数量不会大于制令单数量
            maxProducibleQty = Math.Floor(maxProducibleQty);
            maxProducibleQty = Math.Min(maxProducibleQty, prdMi.Qty);
            // 创建齐套单主表
            var header = CreateKitHeader(prdMi, calculationTime, i + 1, maxProducibleQty);
            header.Entries = entries;
            headers.Add(header);
        }
        //---3、数据保存---
        var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
        // All adds and updates run in one unit of work. Commit is reached only when every header
        // has been saved; if a save throws, the finally block disposes the context without
        // committing.
        try
        {
            // 查询现有的齐套单
            var existingKits = await Rep.AsQueryable().IncludeNavCol(true)
                .Where(x => headers.Select(h => h.MiId).Contains(x.MiId))
                .ToListAsync();
            // ToDictionary throws ArgumentException if two stored kits share an order id, so there
            // must be at most one kit per order.
            var existingKitDict = existingKits.ToDictionary(x => x.MiId);
            // 分别处理新增和更新
            foreach (var header in headers)
            {
                if (existingKitDict.TryGetValue(header.MiId, out var existingKit))
                {
                    // Keeping the stored id and creation audit fields makes the recalculated
                    // header replace the existing kit rather than create a second one.
                    header.Id = existingKit.Id;
                    header.CreateTime = existingKit.CreateTime;
                    header.CreateUserId = existingKit.CreateUserId;
                    header.CreateUserName = existingKit.CreateUserName;
                    // Keyed by material id, which matches the per-order merge that leaves each
                    // material once; duplicate stored materials would throw here.
                    var existingEntryDict = existingKit.Entries.ToDictionary(e => e.MaterialId);
                    foreach (var entry in header.Entries)
                    {
                        // An entry's Id holds its parent header's id, which GetPurchaseInfo uses
                        // to find the header.
                        entry.Id = existingKit.Id;
                        if (existingEntryDict.TryGetValue(entry.MaterialId, out var existingEntry))
                        {
                            // Materials already on the kit reuse their stored EntryId; new
                            // materials keep the fresh id set in CreateKitEntry.
                            entry.EntryId = existingEntry.EntryId;
                        }
                    }
                    await UpdateAsync(header);
                }
                else
                {
                    await AddAsync(header);
                }
            }
            uow.Commit();
        }
        finally
        {
            uow?.Dispose();
        }
    }

    #region 保证计算参数的正确性

    /// <summary>
    /// 保证所有返回数据中物料都对应单位一致
    /// </summary>
    /// <param name="miMaterialRequirements"></param>
    /// <returns></returns>
    private List<MaterialUnitKey> ValidateAndCreateMaterialUnitKeyList(List<MiMaterialRequirement> miMaterialRequirements)
    {
        // 1、验证物料需求清单是否符合计算要求
        // 同一物料编码不允许存在多个单位
        var duplicates = miMaterialRequirements.GroupBy(u => u.Material.Number)
            .Where(u => u.Select(p => p.UnitId).Distinct().Count() > 1)
            .Select(u => L.Text["物料编码：{0} 获取的物料清单中存在多个单位", u.Key])
            .ToList();
        // Every conflicting material number is reported together, one message per line, before any
        // stock lookup.
        if (duplicates.Any())
            throw Oops.Bah(string.Join(Environment.NewLine, duplicates));
        // 2、创建物料单位键列表
        var materialUnitKeys = new List<MaterialUnitKey>();
        var uniqueKeys = new HashSet<(long MaterialId, long UnitId)>();
        foreach (var req in miMaterialRequirements)
        {
            // HashSet.Add returns false for a pair already seen, so each material-unit pair is
            // added once, in first-seen order. After the check above, that means one key per
            // material number.
            if (uniqueKeys.Add((req.MaterialId, req.UnitId)))
            {
                materialUnitKeys.Add(new MaterialUnitKey
                {
                    MaterialId = req.MaterialId,
                    UnitId = req.UnitId,
                    Material = req.Material,
                    Unit = req.Unit
                });
            }
        }
        return materialUnitKeys;
    }

    #endregion

    /// <summary>
    /// 创建齐套单主表
    /// </summary>
    /// <param name="prdMi"></param>
    /// <param name="calculationTime"></param>
    /// <param name="priority"></param>
    /// <param name="maxProducibleQty"></param>
    /// <returns></returns>
    private Core.Entity.PrdMaterialKit CreateKitHeader(Core.Entity.PrdMi prdMi, DateTime calculationTime, int priority, decimal maxProducibleQty)
    {
        // IsComplete is a placeholder here; BeforeSaveHandle sets the real value from the entries.
        return new Core.Entity.PrdMaterialKit
        {
            CalculationTime = calculationTime,
            MiId = prdMi.Id,
            MiBillNo = prdMi.BillNo,
            Priority = priority,
            ProductMaterialId = prdMi.MaterialId,
            PlanQty = prdMi.Qty,
            IsComplete = false,  // 后续齐套计算
            MaxProducibleQty = maxProducibleQty
        };
    }

    /// <summary>
    /// 创建齐套单明细
    /// </summary>
    /// <param name="seq"></param>
    /// <param name="requirement"></param>
    /// <param name="inventory"></param>
    /// <param name="purchaseInTransit"></param>
    /// <returns></returns>
    private Core.Entity.PrdMaterialKitEntry CreateKitEntry(int seq, MiMaterialRequirement requirement,
        InventorySummary? inventory, PurchaseInTransitSummary purchaseInTransit)
    {
        // UnPickedQty is clamped at zero, so over-picking (MustQty 14, PickedQty 20) gives 0
        // rather than -6. VirtualInventoryQty uses the same formula as the calculation cache.
        // Missing inventory counts as 0.
        return new Core.Entity.PrdMaterialKitEntry
        {
            EntryId = YitIdHelper.NextId(),
            Id = 0, // 保存时赋值
            Seq = seq,
            MaterialId = requirement.MaterialId,
            UnitId = requirement.UnitId,
            NeedQty = requirement.NeedQty,
            MustQty = requirement.MustQty,
            PickedQty = requirement.PickedQty,
            UnPickedQty = Math.Max(0, requirement.MustQty - requirement.PickedQty),
            PurchaseInTransitQty = purchaseInTransit.PurchaseInTransitQty,
            ReceiveUnInQty = purchaseInTransit.ReceiveUnInQty,
            InventoryQty = inventory?.AvailableQty ?? 0,
            VirtualInventoryQty = purchaseInTransit.PurchaseInTransitQty +
                                  purchaseInTransit.ReceiveUnInQty +
                                  (inventory?.AvailableQty ?? 0),
            MaterialShortageQty = 0, // 后续齐套计算
            TotalDemandDiffQty = 0,  // 后续齐套计算
        };
    }

    #region 采购信息计算

    /// <summary>
    /// 获取采购信息
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("getPurchaseInfo")]
    public async Task<PrdMaterialKitPurchaseInfoOutput> GetPurchaseInfo(EntryIdInput input)
    {
        // FirstAsync gives null when no entry has this EntryId, which the next check turns into
        // error Base1002 with the requested id.
        var entry = await Rep.Change<Core.Entity.PrdMaterialKitEntry>().AsQueryable()
            .Includes(u => u.Material)
            .Where(u => u.EntryId == input.EntryId)
            .FirstAsync();
        if (entry is null)
            throw Oops.Bah(BaseErrorCode.Base1002, input.EntryId);
        // The header is found through the entry's Id, which holds the parent kit id.
        var header = await Rep.AsQueryable().Includes(u => u.ProductMaterial)
            .FirstAsync(u => u.Id == entry.Id);
        return new PrdMaterialKitPurchaseInfoOutput()
        {
            EntryId = entry.EntryId,
            MiBillNo = header.MiBillNo,
            ProductMaterialNumber = header.ProductMaterial.Number,
            ProductMaterialName = header.ProductMaterial.Name,
            ProductMaterialSpecification = header.ProductMaterial.Specification,
            MaterialNumber = entry.Material.Number,
            MaterialName = entry.Material.Name,
            PurchaseDeliveryDate = entry.PurchaseDeliveryDate,
            ActualDeliveryDate = entry.ActualDeliveryDate,
            PurchaserName = entry.PurchaserName,
            PurSupplierName = entry.PurSupplierName,
            EntryMemo = entry.EntryMemo
        };
    }

    /// <summary>
    /// 保存采购信息
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("savePurchaseInfo")]
    public async Task SavePurchaseInfo([FromBody] PrdMaterialKitPurchaseInfoInput input)
    {
        var kitEntryRep = Rep.Change<Core.Entity.PrdMaterialKitEntry>();
        // Loads the entry by EntryId as its key.
        var entry = await kitEntryRep.GetByIdAsync(input.EntryId);
        if (entry is null)
            throw Oops.Bah(BaseErrorCode.Base1002, input.EntryId);
        // Only the purchase and memo fields are overwritten; quantities and completion flags stay
        // as the last calculation left them.
        entry.PurchaseDeliveryDate = input.PurchaseDeliveryDate;
        entry.ActualDeliveryDate = input.ActualDeliveryDate;
        entry.PurchaserName = input.PurchaserName;
        entry.PurSupplierName = input.PurSupplierName;
        entry.EntryMemo = input.EntryMemo;
        await kitEntryRep.UpdateAsync(entry);
    }

    #endregion

    /// <summary>
    /// 计算中的库存缓存
    /// </summary>
    private class InventoryInfo
    {
        public long MaterialId { get; set; }

        /// <summary>
        /// Remaining available stock for this material during one calculation run, reduced as each
        /// order draws on it.
        /// </summary>
        public decimal InventoryQty { get; set; }

        /// <summary>
        /// Remaining available stock plus purchase in transit plus received but not yet stocked; it
        /// sets the producible limit and completeness.
        /// </summary>
        public decimal VirtualInventoryQty { get; set; }
    }
}
