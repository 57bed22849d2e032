/*
 * Pulls stock count bills from the external system into local StkStockCount records, supplying the
 * field names, match rule and bill type that the base pull service asks for through its
 * overridable hooks. After the base saves a bill locally, OnLocalObjectSaved reads the count
 * scheme linked to the bill. It turns the scheme's warehouse and material number ranges into local
 * warehouse area and material restriction entries, replaces the bill's old entries, and then lets
 * the base hook run.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 金蝶云星空拉取实盘入库服务
/// </summary>
[Injection(Named = "K3Cloud:StkStockCountInputPull")]
public class K3CloudStkStockCountInputPullService : K3CloudStkStockCountPullService {
    public K3CloudStkStockCountInputPullService(
        IServiceScopeFactory scopeFactory
        , System.IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider) {
    }

    /// <summary>
    /// Matches an incoming row to a local detail by external entry id. A null FEntryID is compared
    /// as an empty string, so it can only match details whose EsEntryId is empty. Returns null when
    /// no detail matches.
    /// </summary>
    protected override Task<StkStockCountEntry> GetExistLocalDetailObject(IList<StkStockCountEntry> localDetailObjects, Dictionary<string, object> esBillRow) {
        return Task.FromResult(localDetailObjects
            .FirstOrDefault(u => u.EsEntryId == (esBillRow["FEntryID"]?.ToString() ?? "")));
    }

    protected override string GetEsObjectBillNoField() {
        return "FBillNo";
    }

    /// <summary>
    /// The external FBillNo is paired with the local EsBillNo property.
    /// </summary>
    protected override string GetLocalObjectBillNoField() {
        return nameof(StkStockCount.EsBillNo);
    }

    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting) {
        return "FBillNo";
    }

    /// <summary>
    /// Both the bill date and the creation date are handed to the base as query time fields.
    /// </summary>
    protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting) {
        return new List<string>() { "FDate", "FCreateDate" };
    }

    /// <summary>
    /// Every pulled row gets the same bill type number, whatever its content.
    /// </summary>
    protected override string GetBillTypeNumber(Dictionary<string, object> esBillRow) {
        return "JTPD";
    }

    /// <summary>
    /// Uses the FSchemeId of the first pulled row only, so an empty row list throws here.
    /// </summary>
    protected override async Task OnLocalObjectSaved(StkStockCount localObject, List<Dictionary<string, object>> esBillRows) {
        // 保存单据时 处理特有业务逻辑
        var queryBillParam = new QueryBillParam() {
            FormId = "STK_StockCountScheme",
            FieldKeys = new List<string>() {
                "FID",
                "FBillNo",
                "FStockId", "FStockId.FNumber AS FStockIdNumber", "FStockId.FName AS FStockIdName",
                "FStockIdTo", "FStockIdTo.FNumber AS FStockIdToNumber", "FStockIdTo.FName AS FStockIdToName",
                "FMaterialId", "FMaterialId.FNumber AS FMaterialIdNumber", "FMaterialId.FName AS FMaterialIdName",
                "FMaterialIdTo", "FMaterialIdTo.FNumber AS FMaterialIdToNumber", "FMaterialIdTo.FName AS FMaterialIdToName",
                "FStockOrgId", "FStockOrgId.FNumber AS FStockOrgIdNumber", "FStockOrgId.FName AS FStockOrgIdName",
            },
            Filters = new List<QueryFilter>() {
                new QueryFilter("FID", QueryType.Equals, esBillRows.First()["FSchemeId"]),
            },
        };
        var esSchemas = await K3CloudInterface.GetK3CloudClient().QueryBillData(queryBillParam);
        // Throws if the scheme id matches no scheme in the external system.
        var esSchema = esSchemas.First();

        // Null numbers become empty strings, so a scheme with no start number skips that whole
        // section below.
        var stockNumber = esSchema["FStockIdNumber"]?.ToString() ?? "";
        var stockToNumber = esSchema["FStockIdToNumber"]?.ToString() ?? "";
        var materialNumber = esSchema["FMaterialIdNumber"]?.ToString() ?? "";
        var materialToNumber = esSchema["FMaterialIdToNumber"]?.ToString() ?? "";

        var stockCountWhAreaEntries = new List<StkStockCountWhAreaEntry>();
        var stockCountMaterialEntries = new List<StkStockCountMaterialEntry>();

        // 获取盘点方案中的仓库
        if (!String.IsNullOrEmpty(stockNumber)) {
            var whAreas = new List<BdWhArea>();
            // Without an end number, only the single area with the start number counts. With an
            // end number, every area of the bill's warehouse whose EsNumber lies between the two
            // numbers (both ends included) is taken, compared as strings in the database. For
            // example, 01 to 03 also takes 02.
            if (String.IsNullOrEmpty(stockToNumber)) {
                var whArea = await Rep.Context.Queryable<BdWhArea>()
                    .FirstAsync(u => u.WarehouseId == localObject.WarehouseId
                        && u.EsNumber == stockNumber);
                // A start number with no matching local area is skipped without an error.
                if (whArea != null) {
                    whAreas.Add(whArea);
                }
            } else {
                whAreas = await Rep.Context.Queryable<BdWhArea>()
                    .Where(u => u.WarehouseId == localObject.WarehouseId
                        && SqlFunc.GreaterThanOrEqual(u.EsNumber, stockNumber)
                        && SqlFunc.LessThanOrEqual(u.EsNumber, stockToNumber))
                    .ToListAsync();
            }
            foreach (var whArea in whAreas) {
                // Each entry hangs off the bill through Id and gets a new EntryId. Seq counts 1,
                // 2, 3… in the order the query returned.
                stockCountWhAreaEntries.Add(new StkStockCountWhAreaEntry() {
                    Id = localObject.Id,
                    EntryId = Yitter.IdGenerator.YitIdHelper.NextId(),
                    Seq = stockCountWhAreaEntries.Count + 1,
                    WhAreaId = whArea.Id,
                });
            }
        }
        // 获取盘点方案中的物料
        if (!String.IsNullOrEmpty(materialNumber)) {
            var materials = new List<BdMaterial>();
            // Materials use the same single-or-range rule as areas but are not limited to the
            // bill's warehouse.
            if (String.IsNullOrEmpty(materialToNumber)) {
                var material = await Rep.Context.Queryable<BdMaterial>()
                    .FirstAsync(u => u.EsNumber == materialNumber);
                if (material != null) {
                    materials.Add(material);
                }
            } else {
                materials = await Rep.Context.Queryable<BdMaterial>()
                    .Where(u => SqlFunc.GreaterThanOrEqual(u.EsNumber, materialNumber)
                        && SqlFunc.LessThanOrEqual(u.EsNumber, materialToNumber))
                    .ToListAsync();
            }
            foreach (var material in materials) {
                stockCountMaterialEntries.Add(new StkStockCountMaterialEntry() {
                    Id = localObject.Id,
                    EntryId = Yitter.IdGenerator.YitIdHelper.NextId(),
                    Seq = stockCountMaterialEntries.Count + 1,
                    MaterialId = material.Id,
                });
            }
        }

        // 重建仓库/物料限定明细
        _ = await Rep.Context.Deleteable<StkStockCountWhAreaEntry>()
            .Where(u => u.Id == localObject.Id)
            .ExecuteCommandAsync();
        // Both old entry sets are deleted before any insert, so pulling the same bill again
        // replaces its restrictions instead of adding duplicates.
        _ = await Rep.Context.Deleteable<StkStockCountMaterialEntry>()
            .Where(u => u.Id == localObject.Id)
            .ExecuteCommandAsync();

        _ = await Rep.Context.Insertable<StkStockCountWhAreaEntry>(stockCountWhAreaEntries)
            .ExecuteCommandAsync();
        _ = await Rep.Context.Insertable<StkStockCountMaterialEntry>(stockCountMaterialEntries)
            .ExecuteCommandAsync();

        // The base hook runs only after the restriction entries have been rebuilt.
        await base.OnLocalObjectSaved(localObject, esBillRows);
    }
}
