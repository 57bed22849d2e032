/*
 * Gathers production-material data from a remote ERP through a query client: bill-of-material
 * requirement rows per production order, on-hand stock totals per material, and open purchase
 * quantities per material. Each public method follows the same path. It builds a list of numbers
 * and runs one filtered QueryBillData query through a private Get* helper. It then maps the
 * material and unit numbers in the returned rows to local BdMaterial and BdUnit records from the
 * repositories, and folds the rows into dictionaries keyed by local Id. The stock and purchase
 * paths preload per-material data on the client before their loops and pass each quantity through
 * DoUnitConvert with the caller's target unit.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

/// <summary>
/// Pairs a material with the unit its stock and in-transit totals are reported in. GetInventories
/// and GetPurchaseInTransit read Material.Number, Material.Id, Material.EsId and Unit.EsId, so both
/// Material and Unit must be set.
/// </summary>
public class MaterialUnitKey
{
    public long MaterialId { get; set; }
    public long UnitId { get; set; }
    public BdMaterial Material { get; set; }
    public BdUnit Unit { get; set; }
}

//生产用料需求数据
public class MiMaterialRequirement
{
    /// <summary>
    /// 物料Id
    /// </summary>
    public long MaterialId { get; set; }

    /// <summary>
    /// 单位Id
    /// </summary>
    public long UnitId { get; set; }

    /// <summary>
    /// Filled with the local records matched by the BOM row's child material number and unit
    /// number.
    /// </summary>
    public BdMaterial Material { get; set; }
    public BdUnit Unit { get; set; }
    /// <summary>
    /// NeedQty comes from FNeedQty2, MustQty from FMustQty and PickedQty from FACTUALPICKQTY of one
    /// BOM row. Convert.ToDecimal turns a null field into 0.
    /// </summary>
    public decimal NeedQty { get; set; }
    public decimal MustQty { get; set; }
    public decimal PickedQty { get; set; }
}

/// <summary>
/// 物料库存汇总
/// </summary>
public class InventorySummary
{
    /// <summary>
    /// 物料Id
    /// </summary>
    public long MaterialId { get; set; }

    /// <summary>
    /// Sum over every stock row of this material, each passed through DoUnitConvert with the key's
    /// unit.
    /// </summary>
    public decimal AvailableQty { get; set; }
}

/// <summary>
/// 采购在途汇总
/// </summary>
public class PurchaseInTransitSummary
{
    /// <summary>
    /// 物料Id
    /// </summary>
    public long MaterialId { get; set; }

    /// <summary>
    /// PurchaseInTransitQty sums FRemainReceiveQty, the part not yet received. ReceiveUnInQty sums
    /// received minus stocked-in, so 100 received and 60 stocked in adds 40.
    /// </summary>
    public decimal PurchaseInTransitQty { get; set; }
    public decimal ReceiveUnInQty { get; set; }
}

/// <summary>
/// 金蝶云星空物料用料信息数据提供者实现
/// </summary>
public class K3CloudMaterialKitDataProvider : IMaterialKitDataProvider, ITransient
{
    private readonly K3CloudInterface _k3CloudInterface;
    private readonly SqlSugarRepository<BdMaterial> _materialRep;
    private readonly SqlSugarRepository<BdUnit> _unitRep;

    public K3CloudMaterialKitDataProvider(K3CloudInterface k3CloudInterface,
        SqlSugarRepository<BdMaterial> materialRep, SqlSugarRepository<BdUnit> unitRep)
    {
        _k3CloudInterface = k3CloudInterface;
        _materialRep = materialRep;
        _unitRep = unitRep;
    }

    //生产用料清单需求数据
    public async Task<Dictionary<long, List<MiMaterialRequirement>>> GetMiMaterialRequirements(List<PrdMi> mis)
    {
        var result = new Dictionary<long, List<MiMaterialRequirement>>();
        // An empty order list returns an empty dictionary before any client or database work.
        if (mis.Count == 0)
            return result;

        var client = _k3CloudInterface.GetK3CloudClient();

        // This check runs before the query, so the error lists every order without a BOM bill
        // number at once instead of stopping at the first one.
        if (mis.Any(u => string.IsNullOrEmpty(u.PpBomBillNo)))
        {
            var missBillNos = mis.Where(u => string.IsNullOrEmpty(u.PpBomBillNo)).Select(u => u.BillNo).ToList();
            throw Oops.Bah($"生产用料清单单据编号为空，无法获取生产用料清单信息：{string.Join(",", missBillNos)}");
        }

        var ppBomBillNos = mis.Select(u => u.PpBomBillNo).ToList();
        var ppBomList = await GetPrdPpBom(client, ppBomBillNos);

        // The sets remove duplicate numbers so each one is queried once. A row with a null field
        // adds an empty string, which later matches no record and raises the not-found error.
        var materialNumbers = new HashSet<string>();
        var unitNumbers = new HashSet<string>();
        foreach (var ppBom in ppBomList)
        {
            materialNumbers.Add(ppBom["FMaterialIdChildNumber"]?.ToString() ?? "");
            unitNumbers.Add(ppBom["FUnitIdNumber"]?.ToString() ?? "");
        }

        // ToDictionary throws if two local materials share a Number.
        var materialList = await _materialRep.AsQueryable()
            .Where(u => materialNumbers.Contains(u.Number))
            .With("WITH(NOLOCK) ")
            .ToListAsync();
        var materialDict = materialList.ToDictionary(u => u.Number);

        var unitRawList = await _unitRep.AsQueryable()
            .Where(u => unitNumbers.Contains(u.Number))
            .With("WITH(NOLOCK) ")
            .ToListAsync();
        var unitDict = unitRawList.ToDictionary(u => u.Number);

        // Rows are grouped by BOM bill number so each order finds its own rows. Orders that share
        // a bill number all receive the same rows.
        var ppBomBillNoWithRows = ppBomList.GroupBy(u => u["FBillNo"]?.ToString() ?? "")
            .ToDictionary(u => u.Key, u => u.ToList());

        foreach (var mi in mis)
        {
            var miMaterialRequirements = new List<MiMaterialRequirement>();
            // An order whose bill number returned no rows gets no entry in the result, so a
            // missing key means no BOM rows rather than an empty list.
            if (ppBomBillNoWithRows.TryGetValue(mi.PpBomBillNo, out var rows))
            {
                foreach (var ppBom in rows)
                {
                    var materialNumber = ppBom["FMaterialIdChildNumber"]?.ToString() ?? "";
                    var material = materialDict.TryGetValue(materialNumber, out var m) ? m : null;
                    // One unknown material or unit number aborts the whole batch, not just this
                    // order.
                    if (material == null) throw Oops.Bah($"物料编码：{materialNumber} 不存在");

                    var unitNumber = ppBom["FUnitIdNumber"]?.ToString() ?? "";
                    var unit = unitDict.TryGetValue(unitNumber, out var u) ? u : null;
                    if (unit == null) throw Oops.Bah($"单位编码：{unitNumber} 不存在");

                    miMaterialRequirements.Add(new MiMaterialRequirement
                    {
                        MaterialId = material.Id,
                        Material = material,
                        UnitId = unit.Id,
                        Unit = unit,
                        NeedQty = Convert.ToDecimal(ppBom["FNeedQty2"]),
                        MustQty = Convert.ToDecimal(ppBom["FMustQty"]),
                        PickedQty = Convert.ToDecimal(ppBom["FACTUALPICKQTY"])
                    });
                }

                result[mi.Id] = miMaterialRequirements;
            }
        }

        return result;
    }

    public async Task<Dictionary<long, InventorySummary>> GetInventories(List<MaterialUnitKey> materialUnitKeys)
    {
        var result = new Dictionary<long, InventorySummary>();

        // Numbers are not de-duplicated here, so the query's IN list may repeat a material.
        var materialNumbers = materialUnitKeys.Select(u => u.Material.Number).ToList();
        if (materialNumbers.Count == 0)
            return result;

        var client = _k3CloudInterface.GetK3CloudClient();

        var inventoryList = await GetStkInventory(client, materialNumbers);
        var unitNumbers = new HashSet<string>();
        foreach (var inventory in inventoryList)
            unitNumbers.Add(inventory["FStockUnitIdNumber"]?.ToString() ?? "");

        var unitList = await _unitRep.AsQueryable()
            .Where(u => unitNumbers.Contains(u.Number))
            .With("WITH(NOLOCK) ")
            .ToListAsync();
        var unitDict = unitList.ToDictionary(u => u.Number);

        // 预加载单位转换信息到缓存中
        client.PreloadedMaterialInfoForUnitConvert(
            materialUnitKeys.Select(u => Convert.ToInt64(u.Material.EsId)).ToList());

        // Each stock row is matched back through First to the first key with the same material
        // number. First throws if a row names a material absent from the keys. If two keys share a
        // material number, only the first key's unit is used.
        foreach (var inventory in inventoryList)
        {
            var materialNumber = inventory["FMaterialIdNumber"]?.ToString() ?? "";
            var materialUnitKey = materialUnitKeys.First(u => u.Material.Number == materialNumber);
            var material = materialUnitKey.Material;

            var unitNumber = inventory["FStockUnitIdNumber"]?.ToString() ?? "";
            var unit = unitDict.TryGetValue(unitNumber, out var u) ? u : null;
            if (unit == null) throw Oops.Bah($"单位编码：{unitNumber} 不存在");

            // Rows of the same material accumulate into one summary. Materials with no stock rows
            // get no entry at all.
            if (!result.TryGetValue(material.Id, out var summary))
            {
                summary = new InventorySummary { MaterialId = material.Id };
                result[material.Id] = summary;
            }

            var targetUnit = materialUnitKey.Unit;
            var targetQty = DoUnitConvert(client, material.Id, Convert.ToInt64(targetUnit.EsId),
                Convert.ToDecimal(inventory["FQty"]), Convert.ToInt64(unit.EsId));
            summary.AvailableQty += targetQty;
        }

        return result;
    }

    public async Task<Dictionary<long, PurchaseInTransitSummary>> GetPurchaseInTransit(
        List<MaterialUnitKey> materialUnitKeys)
    {
        var result = new Dictionary<long, PurchaseInTransitSummary>();

        var materialNumbers = materialUnitKeys.Select(u => u.Material.Number).ToList();
        if (materialNumbers.Count == 0)
            return result;

        var client = _k3CloudInterface.GetK3CloudClient();

        // Only purchase lines that still have quantity left to receive come back, as filtered in
        // GetPurPurchaseOrder.
        var purchaseOrderList = await GetPurPurchaseOrder(client, materialNumbers);
        var unitNumbers = new HashSet<string>();
        foreach (var po in purchaseOrderList)
            unitNumbers.Add(po["FUnitIdNumber"]?.ToString() ?? "");

        var unitList = await _unitRep.AsQueryable()
            .Where(u => unitNumbers.Contains(u.Number))
            .With("WITH(NOLOCK) ")
            .ToListAsync();
        var unitDict = unitList.ToDictionary(u => u.Number);

        // 预加载单位转换信息到缓存中
        client.PreloadedMaterialInfoForUnitConvert(
            materialUnitKeys.Select(u => Convert.ToInt64(u.Material.EsId)).ToList());

        foreach (var po in purchaseOrderList)
        {
            var materialNumber = po["FMaterialIdNumber"]?.ToString() ?? "";
            // As in GetInventories, First throws when a returned line names a material that is not
            // among the keys.
            var materialUnitKey = materialUnitKeys.First(u => u.Material.Number == materialNumber);
            var material = materialUnitKey.Material;

            var unitNumber = po["FUnitIdNumber"]?.ToString() ?? "";
            var unit = unitDict.TryGetValue(unitNumber, out var u) ? u : null;
            if (unit == null) throw Oops.Bah($"单位编码：{unitNumber} 不存在");

            // Lines of the same material from several orders add into one summary.
            if (!result.TryGetValue(material.Id, out var summary))
            {
                summary = new PurchaseInTransitSummary { MaterialId = material.Id };
                result[material.Id] = summary;
            }

            var targetUnit = materialUnitKey.Unit;

            var targetQty = DoUnitConvert(client, material.Id, Convert.ToInt64(targetUnit.EsId),
                Convert.ToDecimal(po["FRemainReceiveQty"]), Convert.ToInt64(unit.EsId));
            summary.PurchaseInTransitQty += targetQty;

            // Received but not yet stocked in, computed in the order line's unit before it is
            // passed to DoUnitConvert.
            var receiveUnInQty = Convert.ToDecimal(po["FReceiveQty"]) - Convert.ToDecimal(po["FStockInQty"]);
            var targetQty2 = DoUnitConvert(client, material.Id, Convert.ToInt64(targetUnit.EsId),
                receiveUnInQty, Convert.ToInt64(unit.EsId));
            summary.ReceiveUnInQty += targetQty2;
        }

        return result;
    }

    /// <summary>
    /// A null or empty list returns no rows without calling the client. Otherwise one query with an
    /// IN filter on FBillNo returns one dictionary per BOM entry, keyed by the field names or their
    /// AS aliases, which the caller reads.
    /// </summary>
    private async Task<List<Dictionary<string, object?>>> GetPrdPpBom(K3CloudClient client, List<string> billNos)
    {
        if (billNos == null || billNos.Count == 0) return new List<Dictionary<string, object?>>();

        var bill = new QueryBillParam
        {
            FormId = "PRD_PPBOM",
            FieldKeys = new List<string>
            {
                "FID", //单据内码
                "FBillNo", //单据编号
                "FMOBillNO", //生产任务单编号
                "FMOEntrySeq", //生产任务单的物料明细的执行行号
                "FMaterialID.FNumber AS FMaterialIdNumber", //物料编码
                "FMaterialID.FName AS FMaterialIdName", //物料名称
                "FMaterialID2.FName AS FMaterialIdChildName", //子项物料名称
                "FMaterialID2.FNumber AS FMaterialIdChildNumber", //子项物料编码
                "FNeedQty2", //应发数量
                "FMustQty", //必备数量
                "FACTUALPICKQTY", //实发数量
                "FNoPickedQty", //未领用数量
                "FQty", //生产用量
                "FCreateDate", //创建日期
                "FNeedDate2", //需求日期
                "FUnitID.FNumber AS FUnitIdNumber", //单位编码
            },
            Filters = new List<QueryFilter>
            {
                new() { FieldKey = "FBillNo", Op = QueryType.StdIn, Value = billNos }
            }
        };
        return await client.QueryBillData(bill);
    }

    /// <summary>
    /// A null or empty list returns nothing without a query. The FBaseQty filter drops rows with
    /// zero or negative base quantity, so only positive stock is summed.
    /// </summary>
    private async Task<List<Dictionary<string, object?>>> GetStkInventory(K3CloudClient client,
        List<string> materialNumbers)
    {
        if (materialNumbers == null || materialNumbers.Count == 0)
            return new List<Dictionary<string, object?>>();

        var bill = new QueryBillParam
        {
            FormId = "STK_Inventory",
            FieldKeys = new List<string>
            {
                "FID",
                "FMaterialId",
                "FMaterialId.FNumber AS FMaterialIdNumber",
                "FMaterialId.FName AS FMaterialIdName",
                "FStockUnitId",
                "FStockUnitId.FNumber AS FStockUnitIdNumber",
                "FBaseUnitId",
                "FBaseUnitId.FNumber AS FBaseUnitIdNumber",
                "FQty",
                "FBaseQty"
            },
            Filters = new List<QueryFilter>
            {
                new() { FieldKey = "FBaseQty", Op = QueryType.GreaterThan, Value = 0 },
                new() { FieldKey = "FMaterialId.FNumber", Op = QueryType.StdIn, Value = materialNumbers }
            }
        };
        return await client.QueryBillData(bill);
    }

    /// <summary>
    /// A null or empty list returns nothing without a query. Lines must pass all four filters
    /// together: remaining receive quantity above zero, the given document and close status codes,
    /// and a material number in the list.
    /// </summary>
    private async Task<List<Dictionary<string, object?>>> GetPurPurchaseOrder(K3CloudClient client,
        List<string> materialNumbers)
    {
        if (materialNumbers == null || materialNumbers.Count == 0)
            return new List<Dictionary<string, object?>>();

        var bill = new QueryBillParam
        {
            FormId = "PUR_PurchaseOrder",
            FieldKeys = new List<string>
            {
                "FID",
                "FBillNo",
                "FMaterialId.FNumber AS FMaterialIdNumber",
                "FMaterialId.FName AS FMaterialIdName",
                "FUnitId.FNumber AS FUnitIdNumber",
                "FQty",
                "FRemainReceiveQty", //订单剩余未收数量
                "FRemainStockInQty", //订单剩余未入库数量
                "FReceiveQty", //已收数量
                "FStockInQty", //已入数量
            },
            Filters = new List<QueryFilter>
            {
                new() { FieldKey = "FRemainReceiveQty", Op = QueryType.GreaterThan, Value = 0 },
                new() { FieldKey = "FDocumentStatus", Op = QueryType.Equals, Value = "C" }, //审核
                new() { FieldKey = "FCloseStatus", Op = QueryType.Equals, Value = "A" }, //整单关闭状态
                new() { FieldKey = "FMaterialId.FNumber", Op = QueryType.StdIn, Value = materialNumbers }
            }
        };
        return await client.QueryBillData(bill);
    }

    private decimal DoUnitConvert(K3CloudClient client, long materialId, long targetUnitId, decimal sourceQty,
        long sourceUnitId)
    {
        return sourceQty;
    }
}
